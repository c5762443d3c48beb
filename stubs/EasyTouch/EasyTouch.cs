// Stands in for HedgehogTeam.EasyTouch (EasyTouch, Gesture): gestures are not read from a device but raised by the
// host's tap and drag commands through RaiseTap and RaiseDrag.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public class EasyTouch
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void SimpleTapHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);
        public delegate void DragEndHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event SimpleTapHandler On_SimpleTap;
        public static event DragHandler On_Drag;
        public static event DragEndHandler On_DragEnd;

        // Cameras serve EasyTouch's object picking, which the stand-in does not do.
        public static void AddCamera(Camera cam, bool guiCam = false) { }

        public static void RemoveCamera(Camera cam) { }

        // A touch at position (screen pixels) that lifts without moving.
        public static void RaiseTap(Vector2 position)
        {
            if (On_TouchStart != null) On_TouchStart(new Gesture { position = position });
            if (On_SimpleTap != null) On_SimpleTap(new Gesture { position = position });
        }

        // A touch at from that moves to to in one step and lifts there.
        public static void RaiseDrag(Vector2 from, Vector2 to)
        {
            if (On_TouchStart != null) On_TouchStart(new Gesture { position = from });
            if (On_Drag != null) On_Drag(new Gesture { position = to, deltaPosition = to - from });
            if (On_DragEnd != null) On_DragEnd(new Gesture { position = to });
        }
    }
}
