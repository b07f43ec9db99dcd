/*
 * Fills a scroll list with quick-travel buttons whenever the panel is enabled, one for each
 * door-trigger child of the scene's "men" node except the current channel. Each button is named
 * with its channel number and holds a hidden "zhandian" child that stores the target's world
 * position and rotation in its local fields. A click moves the player and camera to that stored
 * pose, asks the loading panel to load the button's channel, then hides the panel. Hiding runs
 * OnDisable, which destroys every button so the next OnEnable rebuilds the list without
 * duplicates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuickGoUI : MonoBehaviour {

    void OnEnable()
    {
        // The "Item" object is a template that is cloned for each button; it is never shown
        // itself.
        GameObject itemObject = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Item");
        GameObject contet = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Content");
        if (null !=contet && null !=itemObject && null != Util.SceneRoot)
        {
            GameObject menObject = CoreUtility.findGameObject(Util.SceneRoot, "men");
            if (null != menObject)
            {
                List<Transform> channelList = new List<Transform>();
                for (int index = 0; index < menObject.transform.childCount; index++)
                {
                    Transform child = menObject.transform.GetChild(index);
                    if (child.name.Contains("default") && child.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {
                        channelList.Add(child);
                    }                        
                }
                // Children named with "zhandian" are used only when no "default" door trigger
                // exists.
                if(channelList.Count == 0)
                {
                    for (int index = 0; index < menObject.transform.childCount; index++)
                    {
                        Transform child = menObject.transform.GetChild(index);
                        if (child.name.Contains("zhandian") && child.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                        {
                            channelList.Add(child);
                        }
                    }
                }
                for (int index = 0; index < channelList.Count; index++)
                {
                    // The channel number is the text after the last '-', so "zhandian-3" gives
                    // index 8 and substring "3", which parses to 3; a name with no '-' is parsed
                    // whole.
                    int channelIndex = channelList[index].name.LastIndexOf('-');                    
                    string numStr = string.Empty;
                    if (channelIndex == -1)            //没有找到
                    {
                        numStr = channelList[index].name;
                    }
                    else
                    {
                        numStr = channelList[index].name.Substring(channelIndex + 1, channelList[index].name.Length - channelIndex - 1);
                    }                    
                    int channelNum = -1;
                    // TryParse leaves 0 on failure, so the value is reset to -1, which marks
                    // entries to skip.
                    if (!int.TryParse(numStr, out channelNum)) channelNum = -1;
                    // The player's current channel is left out, so the list only offers other
                    // destinations.
                    if(channelNum != -1 && TSingleton<UtilParam>.Me.channel != channelNum)
                    {
                        // If channelNum matches no enum member, ToString yields the number itself,
                        // which then becomes both the label and the sprite name.
                        BaseTag.channelTag channel = (BaseTag.channelTag)channelNum;
                        GameObject itemGameObject = GameObject.Instantiate(itemObject);
                        itemGameObject.transform.SetParent(contet.transform);
                        itemGameObject.transform.localScale = Vector3.one;
                        itemGameObject.transform.localPosition = Vector3.zero;
                        Text text = CoreUtility.findGameObjectComponent<Text>(itemGameObject, "Text");
                        Image image = CoreUtility.findGameObjectComponent<Image>(itemGameObject, "Image");
                        if (null != text)
                        {
                            text.text = channel.ToString();
                        }
                        if(null != image)
                        {
                            string imageName = channel.ToString();
                            // Trailing '2', '3' and '4' characters are stripped, so numbered
                            // variants of a channel share one sprite from Resources/Texture.
                            imageName = imageName.TrimEnd('2', '3', '4');
                            var sprite = Resources.Load("Texture/" + imageName, typeof(Sprite)) as Sprite;
                            if(null != sprite)
                            {
                                image.sprite = sprite;
                            }                            
                        }
                        // The click handler reads this name back with int.Parse to choose which
                        // channel to load.
                        itemGameObject.name = channelNum.ToString();
                        itemGameObject.SetActive(true);
                        GameObject zhandian = new GameObject();
                        zhandian.transform.SetParent(itemGameObject.transform);
                        // The world position and rotation are kept in local fields, so they serve
                        // as stored data rather than a real offset.
                        zhandian.transform.localPosition = channelList[index].transform.position;
                        zhandian.transform.localRotation = channelList[index].transform.rotation;
                        // Zero scale keeps this marker invisible under the button.
                        zhandian.transform.localScale = Vector3.zero;
                        zhandian.name = "zhandian";
                    }
                }
            }            
        }
    }

    void OnDisable()
    {
        GameObject contet = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Content");
        if (null != contet)
        {
            CoreUtility.DestroyAllChildrenImmediate(contet);
        }
    }

    public void QuickGoUIBtnClick(GameObject objectItem)
    {
        GameObject zhandian = CoreUtility.findGameObject(objectItem, "zhandian");
        if (null != zhandian)
        {
            // The stored world pose is applied, keeping only the yaw on the player root.
            Util.PlayerRoot.transform.position = zhandian.transform.localPosition;
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, zhandian.transform.localEulerAngles.y, 0);
            Util.PlayerRoot.transform.localScale = Vector3.one;
            Util.MainCameraObj.transform.localPosition = new Vector3(0, TSingleton<UtilParam>.Me.playHigh, 0);
            // The stored pitch goes to the camera, which sits at playHigh above the player root.
            Util.MainCameraObj.transform.localRotation = Quaternion.Euler(zhandian.transform.localEulerAngles.x, 0, 0);
            UtilToolFunction.CloseExtent(false);
            if (null != LoadingPanel.Me)
            {
                // The cast to byte keeps only the low eight bits of the channel number.
                LoadingPanel.Me.LoadWhichChannel((byte)(int.Parse(objectItem.name)));
            }
            MainLogic.Instance.DestoryMyAllButton();
        }
        // The panel closes even when no marker was found, and OnDisable then clears the buttons.
        gameObject.SetActive(false);
    }
}
