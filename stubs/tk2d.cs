// Stand-in for 2D Toolkit (tk2d), not rebuilt: its text mesh, sprite and clipped sprite keep what is
// set, so that the example can show it; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public void Commit () { }
}

public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
	public string spriteName = "";
	public void SetSprite (string name) { spriteName = name; }
}

public class tk2dClippedSprite : MonoBehaviour {
	public Rect ClipRect;
}
