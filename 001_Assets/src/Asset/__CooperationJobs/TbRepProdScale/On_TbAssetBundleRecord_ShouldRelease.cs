// Raised when nothing uses a loaded asset bundle any more, so that it can be unloaded.
public delegate void On_TbAssetBundleRecord_ShouldRelease(TbAssetBundleRecord whichRecord);
