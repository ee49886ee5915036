// Stand-in for I2 Localization's ResourceManager (I2.Loc): assets by name come from Resources.Load.
using UnityEngine;

namespace I2.Loc
{
	public class ResourceManager
	{
		public static ResourceManager pInstance { get; } = new ResourceManager();

		public T GetAsset<T>(string Name) where T : Object => Resources.Load<T>(Name);
	}
}
