// The camera plug-in's options: take a photo or pick a saved one (the gallery); the encoding of a screenshot.
namespace Oblavel
{
    public enum TbUCamOption
    {
        TakePhoto,
        Save,
        OpenCamera = TakePhoto,
        Gallary = Save,
        OpenPhotoLibrary = Save,
    }

    public enum TbScreenShotEncode
    {
        JPEG,
        PNG,
        Png = PNG,
    }
}
