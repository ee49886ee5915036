/*
 * Settings asset that tells BundleManager whether bundles are disabled and which shader names map
 * to which shaders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AssetBundleData")]
public class AssetBundleData : ScriptableObject
{
    public bool AssetBundlesDisabled;

    [Serializable]
    public class ShaderLookup
    {
        public string ShaderName;
        public Shader ShaderRef;
    }

    [SerializeField]
    public List<ShaderLookup> ShaderList = new List<ShaderLookup>();

    [ContextMenu("Find Shaders")]
    public void FindShaders()
    {
        // Run from the context menu, it refills each ShaderRef by name. Names that Shader.Find
        // cannot resolve become null.
        foreach (var bundle in ShaderList)
        {
            bundle.ShaderRef = Shader.Find(bundle.ShaderName);
        }
    }
}
