/*
 * Downloads an image into a Texture2D and encodes a texture as JPG bytes, through a single
 * instance made on the first read of Access.
 */
using UnityEngine;

#region Class: CustomTexture
public class CustomTexture
{
    private ScriptInterface scriptInterface;
    
    private CustomTexture(){
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
    }
    
    private static CustomTexture access = null;
    // STATIC PROPERTIES
    public static CustomTexture Access
    {
        get
        {
            if (access == null)
            {
                access = new CustomTexture();
            }
            return access;
        }
    }
    
    public Texture2D Download(string url)//Function to download a Image from the url.
    {
        // The empty loop spins until the request finishes, so the caller, and the frame it runs
        // in, is blocked for the whole download.
        WWW loader = new WWW(url);
        while (!loader.isDone){
        }
        return loader.texture;
    }
    public byte[] ConvertToBytes(Texture2D texture)//Simple texture2d to byte converter.
    {
        // Returns the texture's pixels encoded as JPG.
        return texture.EncodeToJPG();
    }
}
#endregion
