/*
 * Loads a Unity object of type T from an asset bundle path.
 */
using UnityEngine;

namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
        T LoadFromBundle<T>(string path) where T : Object;
    }
}
