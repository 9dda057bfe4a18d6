// Stand-in for Unity's UI, EventSystems and Events: graphics keep their state, buttons keep their listeners, and the
// raycaster hit-tests the active graphics of a canvas against their screen rectangles. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public sealed class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class RawImage : Graphic
    {
        public Texture texture;
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public sealed class Button : UIBehaviour
    {
        /// <summary>
        /// Only a field here; Unity's Button also ignores clicks and tints its graphic when it is
        /// false.
        /// </summary>
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public sealed class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public MovementType movementType = MovementType.Elastic;
    }

    public sealed class GraphicRaycaster : UIBehaviour
    {
        // Screen-space overlay: a graphic's screen rectangle is its world position and its sizeDelta times its scale.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Hit-tests in reverse child order with no depth sorting or event camera, unlike
            // Unity's raycaster.
            foreach (Graphic g in GetComponentsInChildren<Graphic>().Reverse())
            {
                if (!g.enabled || !g.raycastTarget) continue;
                var rect = (RectTransform)g.transform;
                Vector3 centre = rect.position, size = Vector3.Scale(rect.sizeDelta, rect.lossyScale);
                var area = new Rect(centre.x - size.x / 2, centre.y - size.y / 2, size.x, size.y);
                if (area.Contains(eventData.position)) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
