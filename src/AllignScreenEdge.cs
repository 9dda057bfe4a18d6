/*
 * Places this object once, at Start, on the chosen screen edge by converting a screen point to
 * world space through the main camera. Left and Right use the vertical middle of the screen, and
 * Bottom and Top use the horizontal middle.
 */
using UnityEngine;

public class AllignScreenEdge : MonoBehaviour {

    public enum ScreenEdge {
        Left, Right, Bottom, Top
    }

    public ScreenEdge se;

    private void Start() {
        if (se == ScreenEdge.Left) {
            Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.5f, 0));
            // Only the edge's x and z are used here, so the object slides sideways to the edge and
            // keeps its own height.
            pos.y = transform.position.y;
            transform.position = pos;
        }
        else if (se == ScreenEdge.Right) {
            Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f, 0));
            pos.y = transform.position.y;
            transform.position = pos;
        }
        else if (se == ScreenEdge.Bottom) {
            // Bottom and Top take the whole converted point, so the object's height, x and z all
            // come from the camera conversion.
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 0, 0));
        }
        else if (se == ScreenEdge.Top) {
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height, 0));
        }
    }

}
