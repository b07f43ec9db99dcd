// Stand-in for Amplify Color's camera effect with the app's LoadLutTexture addition: the LUT address is kept, nothing is graded.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    string m_LutUrl;

    public void LoadLutTexture(string url)
    {
        m_LutUrl = url;
    }
}
