/*
 * Saves a RenderTexture as a JPEG file; releasing the C key dumps Target under a numbered file
 * name, counting 1, 2, 3 within a session.
 */
using System.IO;
using UnityEngine;

public class DebugUtil : MonoBehaviour
{
    public RenderTexture Target;
    int dumpCount = 0;

    public void DumpRenderTexture(RenderTexture rt, string jpgOutPath)
    {
        var oldRT = RenderTexture.active;

        var tex = new Texture2D(rt.width, rt.height);
        // ReadPixels copies from the active render texture, so rt is made active for the read and
        // the previous one is put back right after.
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = oldRT;
        tex.Apply();

        var bytes = tex.EncodeToJPG(100);
        Destroy(tex);
        File.WriteAllBytes(jpgOutPath, bytes);
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.C))
        {
            DumpRenderTexture(Target, @"C:\Users\DevUser\Desktop\RenderTexture\" + ++dumpCount + ".jpg");
        }
    }
}
