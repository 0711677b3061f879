using UnityEngine;

public class SquashBlockLaser : EntityOnPath {
}
