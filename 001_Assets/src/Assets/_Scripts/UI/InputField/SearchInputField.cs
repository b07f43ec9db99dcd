/*
 * Raises a static event with the field's trimmed text on every edit, so "  sofa " reaches handlers
 * as "sofa".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.MyInputField
{
    public class SearchInputField : MonoBehaviour
    {
        public static event Manager.DelegateManager.BtnClickByNameEvent BtnOnClickByName;

        public virtual void Start()
        {
            transform.GetComponent<InputField>().onValueChange.AddListener(OnValueChange);
        }
        private void OnValueChange(string value)
        {
            if (BtnOnClickByName != null)
            {
                // The text is read from the component, not from the value argument.
                BtnOnClickByName(transform.GetComponent<InputField>().text.Trim());
            }
        }
    }

}
