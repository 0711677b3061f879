using UnityEngine;

public class SquashBlock : EntityOnPath {
}
