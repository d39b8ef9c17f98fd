// Stand-in for 2D Toolkit's sprites and text meshes: they keep their colours, sizes and texts and draw nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite {
	public Vector2 dimensions;
}

public class tk2dClippedSprite : tk2dBaseSprite {
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
}
