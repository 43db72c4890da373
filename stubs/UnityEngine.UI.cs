// Stand-in for Unity's UI components (UnityEngine.UI): plain holders of the values the scripts set.
namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Component
	{
		public bool interactable = true;
	}

	public class ScrollRect : Component
	{
		public float verticalNormalizedPosition;
	}
}
