// Stand-in for Unity's UI (UnityEngine.UI): only the members that src/ calls. Nothing is drawn;
// the console player reads these to print the screen and calls the handlers that touches reach.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Button : Behaviour
	{
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class GraphicRaycaster : Behaviour
	{
	}
}
