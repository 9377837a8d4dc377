/*
 * Tile kinds for open and save views; Folder through Graph take values 1 to 4.
 */
namespace ZalleTo
{
	public enum OpenSaveTileTypes
	{
		NotSet = 0,
		Folder,
		Problem,
		Worksheet,
		Graph
	}
}
