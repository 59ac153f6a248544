/*
 * Blurs a texture with the "Hidden/FastBlur" shader. The source is copied into a full-size render
 * texture and downsampled through pass 0. Then blurIterations rounds of vertical and horizontal
 * passes run, each blitting into a fresh temporary texture and releasing the previous one. The
 * last result is read back into a new mip-mapped ARGB32 Texture2D, which is returned at the
 * reduced size.
 */
using UnityEngine;

public class BlurTextureGen : MonoBehaviour
{
    public enum BlurType
    {
        StandardGauss = 0,
        SgxGauss = 1,
    }

    [Range(0.0f, 10.0f)]
    public float blurSize = 3.0f;

    [Range(1, 4)]
    public int blurIterations = 2;

    [Range(0.0f, 2.0f)]
    public static int downsample = 1;

    public BlurType blurType= BlurType.StandardGauss;

	public Texture2D GenerateBlurredTexture(Texture2D texRef) 
    {
		Material m_Material = new Material(Shader.Find("Hidden/FastBlur"));
		m_Material.hideFlags = HideFlags.HideAndDontSave;

        RenderTexture rt = new RenderTexture(texRef.width, texRef.height, 0);

        RenderTexture.active = rt;
        Graphics.Blit(texRef, rt);

        // widthMod is 1/2^downsample; with downsample 1 and blurSize 3, the offsets are ±1.5.
        float widthMod = 1f / (1f * (1 << downsample));

        m_Material.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));

        rt.filterMode = FilterMode.Bilinear;
        // A 1024×768 source with downsample 1 gives 512×384 for every temporary texture and for
        // the result.
        int rtWh = rt.width >> downsample;
        int rtHh = rt.height >> downsample;

        RenderTexture rtTemp = RenderTexture.GetTemporary(rtWh, rtHh, 0, rt.format);
        rtTemp.filterMode = FilterMode.Bilinear;
        Graphics.Blit(rt, rtTemp, m_Material, 0);
        // StandardGauss uses passes 1 and 2, and SgxGauss uses passes 3 and 4.
        var pass = (blurType == BlurType.StandardGauss) ? 0 : 2;

        for (int i = 0; i < blurIterations; i++)
        {
            // Each round widens the offset by its index, so the second round uses ±2.5 with the
            // defaults.
            float iterationOffs = (i * 1.0f);
            m_Material.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

            // vertical blur
            RenderTexture rt2 = RenderTexture.GetTemporary(rtWh, rtHh, 0, rt.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rtTemp, rt2, m_Material, 1 + pass);
            // Releasing the input right after each blit keeps at most two temporaries alive.
            RenderTexture.ReleaseTemporary(rtTemp);
            rtTemp = rt2;

            // horizontal blur
            rt2 = RenderTexture.GetTemporary(rtWh, rtHh, 0, rt.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rtTemp, rt2, m_Material, 2 + pass);
            RenderTexture.ReleaseTemporary(rtTemp);
            rtTemp = rt2;
        }

        Texture2D bluredTexture = new Texture2D(rtTemp.width,rtTemp.height,TextureFormat.ARGB32,true);
        bluredTexture.ReadPixels(new Rect(0, 0, rtTemp.width, rtTemp.height),0,0,false);
        bluredTexture.Apply();
        RenderTexture.active = null;

        RenderTexture.ReleaseTemporary (rtTemp);

        Destroy(rt);
        Destroy(m_Material);

        return bluredTexture;
    }
}
