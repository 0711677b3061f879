using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One prefab for many decorations: setup picks the frames by name prefix.
/// </summary>
public class SimpleAnim : MonoBehaviour {

	public Sprite[] sprites;
	private List<Sprite> frames = new List<Sprite>();
	private int timer;

	public void setup(string name) {
		foreach (Sprite s in sprites) {
			if (s.name.StartsWith(name)) {
				frames.Add(s);
			}
		}
	}

	void FixedUpdate () {
		if (frames.Count == 0) {
			return;
		}
		if (timer % 4 == 0) {
			(GetComponent<Renderer>() as SpriteRenderer).sprite = frames[timer / 4 % frames.Count];
		}
		timer++;
	}
}
