// Stand-in for the camera-rig asset (com.ootii), not the asset: the two members MobileManager sets.
using UnityEngine;

namespace com.ootii.Cameras
{
    public class CameraController : MonoBehaviour
    {
        public GameObject InputSourceOwner;
    }
}

namespace com.ootii.Input
{
    public class UnityInputSource_Custom : MonoBehaviour
    {
        public int ViewActivator;
    }
}
