// Stand-in for Unity's Hash128: keeps the hash text that WWW.LoadFromCacheOrDownload is given.
namespace UnityEngine
{
    public struct Hash128
    {
        string m_Text;

        public static Hash128 Parse(string hashString)
        {
            Hash128 hash = new Hash128();
            hash.m_Text = hashString;
            return hash;
        }

        public override string ToString()
        {
            return m_Text ?? "";
        }
    }
}
