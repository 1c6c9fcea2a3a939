/*
 * Empty component; setLineMat locates balloon string meshes by it.
 */
using UnityEngine;

public class ParkBalloonLineControl : MonoBehaviour
{

}
