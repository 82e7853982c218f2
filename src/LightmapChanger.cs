/*
 * On start, a coroutine waits for Unity's cache, then gets an asset bundle from the cache or the
 * URL by version. It matches the bundle's objects by name against the near and far textures of
 * scene lightmap entries 0 to 32, and separately patches entry 34. It then assigns the rebuilt
 * array to LightmapSettings.lightmaps and unloads the bundle while keeping the loaded textures.
 */
using System.Collections;
using UnityEngine;

public class LightmapChanger : MonoBehaviour {

    public Material mat;
    // Bump the version number if you want to redownload the asset
    public string BundleURL;
    public string AssetName;
    public int version;
    /// <summary>
    /// Set to 0 after the download, then incremented once for each near or far name match found in
    /// entries 0 to 32.
    /// </summary>
    public int status;


    private AssetBundle bundle;
    /// <summary>
    /// Starts as the count of loaded bundle objects, then gets " 1 " or " 2 " plus two texture
    /// names appended.
    /// </summary>
    public string st;
    /// <summary>
    /// Holds the width of bundle object 25 at first, then is overwritten by the loop index, ending
    /// at 32.
    /// </summary>
    private int w;
    private int h;
    public int st2;
    private LightmapData[] lightmapData;
    private Object[] assetLightmaps;

    private string allNames;
    private string allNames2;

    void Start () {
        
        StartCoroutine(DownloadAndCache ());
    }
    
    IEnumerator DownloadAndCache () {
        
        // Wait for the Caching system to be ready
        while (!Caching.ready) {
            yield return null;
        }

        // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache

        using (WWW www = WWW.LoadFromCacheOrDownload (BundleURL, version)) {
            yield return www;
            
            status = 0;
            

            if (www.error != null) {
                // Throwing inside the coroutine ends it here, so the scene lightmaps stay
                // unchanged.
                throw new System.Exception ("WWW download had an error:" + www.error);
            }
            
            bundle = www.assetBundle;
            
            // Later lines cast objects at fixed indices to Texture2D, so those positions must hold
            // textures.
            assetLightmaps = bundle.LoadAll();
            
            st = assetLightmaps.Length.ToString();
            
            h = ((Texture2D)assetLightmaps[25]).height;
            w = ((Texture2D)assetLightmaps[25]).width;
            
            // Sized to the scene's current lightmap count; entry 34 is read later, so at least 35
            // entries must exist.
            lightmapData = new LightmapData[LightmapSettings.lightmaps.Length];
            
            for (int ii = 0; ii < LightmapSettings.lightmaps.Length; ii++)
            {
                lightmapData[ii] = new LightmapData();
            }
            
            for (int j = 0; j < assetLightmaps.Length; j++)
            {
                allNames += assetLightmaps[j].name + " ";
           }
            
            if (LightmapSettings.lightmaps[34].lightmapFar.name == assetLightmaps[23].name) { st += " 1 " + LightmapSettings.lightmaps[34].lightmapFar.name +" "  + assetLightmaps[23].name; } else { st += " 2 " + LightmapSettings.lightmaps[34].lightmapFar.name +" "  + assetLightmaps[23].name; }
            
            for (int i = 0; i < 33; i++)
            {
                
                allNames2 += LightmapSettings.lightmaps[i].lightmapFar.name + " ";
                allNames2 += LightmapSettings.lightmaps[i].lightmapFar.name + "|| ";
                
                // create new lightmap
                lightmapData[i] = new LightmapData();
                
                // Every bundle object is checked, so if several share a name the last one wins and
                // each match adds to status.
                for (int j = 0; j < assetLightmaps.Length; j++)
                {
                    
                    if (assetLightmaps[j].name == LightmapSettings.lightmaps[i].lightmapNear.name)
                    {
                        lightmapData[i].lightmapNear = (Texture2D)assetLightmaps[j];
                        status ++;
                    }
                    if (assetLightmaps[j].name == LightmapSettings.lightmaps[i].lightmapFar.name)
                    {
                        lightmapData[i].lightmapFar = (Texture2D)assetLightmaps[j];
                        
                        status++;
                        mat.mainTexture = (Texture2D)assetLightmaps[25];
                        
                    }
                }
                
                // On the last pass, entry 34 is patched and the whole array is assigned once,
                // after entries 0 to 32 are filled.
                if (i==32)
                {
                    // to be sure
                    
                    if (LightmapSettings.lightmaps[34].lightmapFar.name == assetLightmaps[23].name)
                {
                    lightmapData[34].lightmapFar = (Texture2D)assetLightmaps[23];
                }
                    
                if (LightmapSettings.lightmaps[34].lightmapNear.name == assetLightmaps[53].name)
                {
                    lightmapData[34].lightmapNear = (Texture2D)assetLightmaps[53];
                }
                    
                    // overwrite lightmapper settings
                    LightmapSettings.lightmaps = lightmapData;
                }
                
                w = i;
            }
            
            // Passing false keeps the already loaded textures alive, which the new lightmaps
            // reference.
            bundle.Unload(false);

        } // memory is freed from the web stream (www.Dispose() gets called implicitly)
    }

    
    void OnGUI()
    {
    }
    

}
