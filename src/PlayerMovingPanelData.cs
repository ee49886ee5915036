/// <summary>
/// Serializable snapshot of moving panels: each panel has grids, and each grid lists items by
/// persistence ID and Int2 position.
/// </summary>
[System.Serializable]
public class PlayerMovingPanelData
{
	[System.Serializable]
	public class GridData
	{
		[System.Serializable]
		public class ItemProperties
		{
			public int persistenceID;

			public Int2 position;

			public ItemProperties(int persistenceID, Int2 position)
			{
				this.persistenceID = persistenceID;
				this.position = position;
			}
		}

		public int persistenceID;

		public ItemProperties[] items;
	}

	public int persistenceID;

	public GridData[] grids;
}
