/*
 * Animates a UISprite's fill as a repeating loader; Start caches the sprite and disables the
 * component, so Update runs only once something re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;
public class LoadingCircle : MonoBehaviour
{
    private UISprite loading;
    public float speed = 1.0f;

    void Start()
    {
        loading = GetComponent<UISprite>();
        this.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        loading.fillAmount += Time.deltaTime * speed;
        if (loading.fillAmount >= 0.99f)
        {
            loading.fillAmount = 0;
        }
    }
}
