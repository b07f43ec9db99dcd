// What a download-progress report is about (an empty scene's bundle).
public enum LoadingType
{
    Scene,
}
