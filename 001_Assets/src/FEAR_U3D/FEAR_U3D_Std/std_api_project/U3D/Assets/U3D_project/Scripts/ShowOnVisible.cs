/*
 * Scans the "men" object under the scene root for door-trigger children and logs the channel
 * number parsed from each child's name. It also clears the scroll content when disabled and
 * teleports the player to a chosen spot. QuickGoUIBtnClick moves the player and camera to the
 * item's "zhandian" child, asks the loading panel to load the channel named by the item, then
 * hides this panel.
 */
using UnityEngine;

public class ShowOnVisible : MonoBehaviour {
    private void OnEnable() {


        if (null != Util.SceneRoot) {
            GameObject iemItemRoot = CoreUtility.findGameObject(Util.SceneRoot, "men");
            if (null != iemItemRoot) {
                System.Collections.Generic.List<Transform> doorItemList = new System.Collections.Generic.List<Transform>();
                for (int i = 0; i < iemItemRoot.transform.childCount; i++) {
                    var tempItem = iemItemRoot.transform.GetChild(i);
                    // Takes only children whose name contains "default" and whose layer is
                    // DoorTrigger. Only if none match are "zhandian" children used instead.
                    if (tempItem.name.Contains("default") && tempItem.gameObject.layer == LayerMask.NameToLayer("DoorTrigger")) {
                        doorItemList.Add(tempItem);
                    }
                }
                if (doorItemList.Count == 0) {
                    for (int i = 0; i < iemItemRoot.transform.childCount; i++) {
                        var tempItem = iemItemRoot.transform.GetChild(i);
                        if (tempItem.name.Contains("zhandian") && tempItem.gameObject.layer == LayerMask.NameToLayer("DoorTrigger")) {
                            doorItemList.Add(tempItem);
                        }
                    }
                }
                for (int i = 0; i < doorItemList.Count; i++) {
                    // The channel is the text after the last '-'. For "default-3" lastValue is
                    // "3"; a name with no '-' is used whole.
                    int lastIndex = doorItemList[i].name.LastIndexOf('-');
                    string lastValue = string.Empty;
                    if (lastIndex == -1) {
                        lastValue = doorItemList[i].name;
                    }
                    else {
                        lastValue = doorItemList[i].name.Substring(lastIndex + 1, doorItemList[i].name.Length - lastIndex - 1);
                    }
                    Log.Error("channel:{0}",lastValue);
                    int value = -1;
                    // On failed parsing TryParse sets value to 0, so that name is logged as
                    // channel 0.
                    int.TryParse(lastValue,out value);
                    BaseTag.channelTag channelT = (BaseTag.channelTag)value;
                    Debug.LogErrorFormat("channel:{0}   {1} ",value, channelT.ToString());
                }
                
            }
        }



    }

    /// <summary>
    /// Destroys every item under Scroll View/Viewport/Content, so the list is rebuilt from nothing
    /// on the next show.
    /// </summary>
    private void OnDisable() {
        GameObject contentRoot = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Content");
        if (null != contentRoot) {
            CoreUtility.DestroyAllChildrenImmediate(contentRoot);
        }
    }

    /// <summary>
    /// The item's name must parse as an integer, or int.Parse throws. The (byte) cast wraps in the
    /// default unchecked context, so 300 becomes 44.
    /// </summary>
    public void QuickGoUIBtnClick(GameObject objectItem) {
        var spotTransfrom = CoreUtility.findGameObject(objectItem, "zhandian");
        if (null != spotTransfrom) {
            // Only the spot's yaw is applied to the player root. Its pitch goes to the camera
            // below, so the body stays upright.
            Util.PlayerRoot.transform.position = spotTransfrom.transform.localPosition;
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, spotTransfrom.transform.localEulerAngles.y, 0);//把人物转向展点
            Util.PlayerRoot.transform.localScale = Vector3.one;
            //摄像机外壳移动到展点 
            Util.MainCameraObj.transform.localPosition = new Vector3(0, UtilParam.Me.playHigh, 0);
            Util.MainCameraObj.transform.localRotation = Quaternion.Euler(spotTransfrom.transform.localEulerAngles.x, 0, 0);
            UtilToolFunction.CloseExtent(false);
            if (null != LoadingPanel.Me) {
                LoadingPanel.Me.LoadWhichChannel((byte)(int.Parse(objectItem.name)));
            }
        }
        // The panel hides even when the item has no "zhandian" child.
        gameObject.SetActive(false);
    }
}
