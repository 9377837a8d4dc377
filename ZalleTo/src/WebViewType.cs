/*
 * Web view kinds; Editor through Graph take values 1 to 4.
 */
namespace ZalleTo
{
	public enum WebViewType
	{
		NotSet = 0,
		Editor,
		Chat,
		DYM,
		Graph
	}
}
