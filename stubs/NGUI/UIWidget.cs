// Stand-in for the NGUI interface library: the widgets (labels, textures), panels, progress bars and the root, as plain data.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int height = 100;

	public float alpha { get { return color.a; } set { color.a = value; } }

	public void SetDimensions(int w, int h) { height = h; }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget { }

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIProgressBar : MonoBehaviour
{
	public float value = 1f, alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 720;
}
