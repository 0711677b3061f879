using UnityEngine;

public class EnemyOnPath : EntityOnPath {

	public void setVariant(int v) {
		if (v == 2) {
			speed *= 1.5f;
		}
		else if (v == 3) {
			speed *= 2;
		}
	}
}
