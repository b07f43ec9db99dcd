// Called when a list cell's picture has been downloaded: the cell, its index and the texture.
using UnityEngine;

public delegate void RetRawImageMessageHandler(GameObject obj, int index, Texture2D tex);
