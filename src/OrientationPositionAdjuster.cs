/*
 * Moves its object between two local positions set in the Inspector, according to device
 * orientation. When the object is selected in the editor, it draws a box at each position, sized
 * to the renderer's bounds.
 */
using UnityEngine;

public class OrientationPositionAdjuster : MonoBehaviour {
    public Vector3 portraitPosition;
    public Vector3 landscapePosition;
    private void OnDrawGizmosSelected() {
        Vector3 size = this.renderer.bounds.size;

        Gizmos.color = Utils.HexToColor("90C3D4");
        Gizmos.DrawCube(portraitPosition, size);

        Gizmos.color = Utils.HexToColor("C390D4");
        Gizmos.DrawCube(landscapePosition, size);
    }

    /// <summary>
    /// Face-up, face-down and unknown orientations match no case and leave the position unchanged.
    /// </summary>
    public void AdjustPosition(DeviceOrientation orientation)
    {
        switch (orientation)
        {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                transform.localPosition = portraitPosition;
                break;
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                transform.localPosition = landscapePosition;
                break;
        }

    }
}
