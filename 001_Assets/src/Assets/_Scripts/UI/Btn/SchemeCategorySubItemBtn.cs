/*
 * Keeps the search filter in PageManager.SouSuo in step with a toggle: the grandparent's name is
 * the key and this toggle's name is added to or removed from that key's list.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
using System.Collections.Generic;

namespace Assets.Scripts.UI.Btn
{
    public class SchemeCategorySubItemBtn : MonoBehaviour
    {
        public virtual void Start()
        {
            transform.GetComponent<Toggle>().onValueChanged.AddListener(Onclick);
        }
        private void Onclick(bool IsOn)
        {
            if (IsOn)
            {
                Debug.LogError(transform.parent.parent.name + "      " + transform.name);
                // Turning on creates the list on first use and skips duplicates; e.g. toggle Red
                // under group Color gives SouSuo[Color] = [Red].
                if (PageManager.SouSuo.ContainsKey(transform.parent.parent.name))
                {
                    if (!PageManager.SouSuo[transform.parent.parent.name].Contains(transform.name))
                    {
                        PageManager.SouSuo[transform.parent.parent.name].Add(transform.name);
                    }
                }
                else
                {
                    PageManager.SouSuo.Add(transform.parent.parent.name, new List<string>() { transform.name });
                }
            }
            else
            {
                // Turning off removes the name but leaves the key, so Color can end up mapped to
                // an empty list.
                if (PageManager.SouSuo.ContainsKey(transform.parent.parent.name))
                {
                    if (PageManager.SouSuo[transform.parent.parent.name].Contains(transform.name))
                    {
                        PageManager.SouSuo[transform.parent.parent.name].Remove(transform.name);
                    }
                }
            }
        }
    }

}
