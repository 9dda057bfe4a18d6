/*
 * Static helpers for scene code: tag lookup among a GameObject's direct children, non-repeating
 * random numbers tracked in a caller-owned list, a 2D facing rotation, switching a material to
 * alpha blending, and a UI hit test against one canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameBehaviour
{
    /// <summary>
    /// Enumerating a Transform yields only its direct children, so deeper descendants are not
    /// searched.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTagInChild(GameObject parentGameObject, string tag)
    {
        return parentGameObject.transform.Cast<Transform>()
        .Where(c => c.gameObject.tag == tag)
        .Select(c => c.gameObject)
        .ToArray();
    }
    /// <summary>
    /// Draws from 0 to maxNum-1 and records the result in list; the loop ends only once a value
    /// absent from list is drawn, so list must leave one value free.
    /// </summary>
    public static int UniqueRandomNumber(int maxNum, List<int> list)
    {
        int randomNum = Random.Range(0, maxNum);

        // Loop until an available number is found
        while (list.Contains(randomNum))
        {
            randomNum = Random.Range(0, maxNum);

        }
        list.Add(randomNum);
        return randomNum;
    }

    public static int UniqueRandomNumber(int maxNum, int offset, List<int> list)
    {
        int randomNum = Random.Range(0, maxNum);
        // Results are always even: maxNum 3 gives 0, 2 or 4.
        randomNum = randomNum * 2;

        // Loop until an available number is found
        while (list.Contains(randomNum))
        {
            randomNum = Random.Range(0, maxNum);
            randomNum = randomNum * 2;

        }
        list.Add(randomNum);
        return randomNum;
    }

    public static Quaternion LookAt(Vector3 current, Vector3 target)
    {

        Vector3 direction = target - current;
        // The angle is measured from +Y toward +X; rotating about -forward turns the up axis
        // toward target, so a target directly to the right gives 90 degrees.
        float angle = (Mathf.Atan2(direction.x, (target - current).y) * Mathf.Rad2Deg);

        return Quaternion.AngleAxis(angle, -Vector3.forward);
    }

    public static void SetAlphaRendererMode(Material material)
    {
        material.SetFloat("_Mode", 2);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.EnableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        // 3000 is the Transparent queue, so the material draws after opaque geometry.
        material.renderQueue = 3000;
    }

    static public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        // the ray cast appears to require only eventData.position.

        // Create a pointer
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;

        // Only this canvas is tested, and it must carry a GraphicRaycaster component.
        GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();

        // This is an array for the results to be stored.
        List<RaycastResult> results = new List<RaycastResult>();

        // GraphicsRaycaster.Raycast is the interesting bit from Unity
        uiRaycaster.Raycast(eventDataCurrentPosition, results);

        return results.Count > 0;
    }
}
