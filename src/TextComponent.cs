using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bitmap text: one child sprite per character, laid out left to right. A glyph sprite is
/// named after its character.
/// </summary>
public class TextComponent : MonoBehaviour {

	public Sprite[] glyphs;
	private List<GameObject> glyphObjects = new List<GameObject>();
	private float totalSize;
	private float scale = 1;
	private float fitScale = 1;

	public void setStringValue(string s) {
		foreach (GameObject g in glyphObjects) {
			Destroy(g);
		}
		glyphObjects.Clear();
		totalSize = 0;

		float x = 0;
		foreach (char c in s) {
			Sprite glyph = null;
			foreach (Sprite g in glyphs) {
				if (g.name == c.ToString()) {
					glyph = g;
				}
			}
			if (glyph == null) {
				continue;
			}

			GameObject go = new GameObject(glyph.name);
			go.AddComponent<SpriteRenderer>().sprite = glyph;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(x, 0, 0);
			glyphObjects.Add(go);

			x += glyph.rect.width / glyph.pixelsPerUnit;
			totalSize += glyph.rect.width;
		}
	}

	public void setValue(int n) {
		setStringValue(n.ToString());
	}

	public void setVisible(bool visible) {
		gameObject.SetActive(visible);
	}

	/// <summary>
	/// Width in pixels of the current text.
	/// </summary>
	public float getTotalSize() {
		return totalSize;
	}

	// Two independent factors: setScale for the score pulse, setFitScale to fit a width.
	public void setScale(float f) {
		scale = f;
		transform.localScale = new Vector3(scale * fitScale, scale * fitScale, transform.localScale.z);
	}

	public void setFitScale(float f) {
		fitScale = f;
		transform.localScale = new Vector3(scale * fitScale, scale * fitScale, transform.localScale.z);
	}
}
