// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the components and
// events Jewel Block uses. Nothing is drawn; what a component shows is in its fields.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public float fillAmount { get; set; } = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public bool interactable { get; set; } = true;
    }

    /// <summary>Lays its active children out each frame, row by row, constraintCount to a row, centred on itself.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount { get; set; } = 1;

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);

        private void Update()
        {
            var cells = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf) cells.Add(transform.GetChild(i));
            }
            int rows = (cells.Count + constraintCount - 1) / constraintCount;
            for (int i = 0; i < cells.Count; i++)
            {
                float x = (i % constraintCount - (constraintCount - 1) / 2f) * cellSize.x;
                float y = ((rows - 1) / 2f - i / constraintCount) * cellSize.y;
                // Only positions are set. Unity's grid also sizes each cell to cellSize and
                // applies spacing, padding and the start corner, none of which this stub has.
                cells[i].localPosition = new Vector3(x, y, 0);
            }
        }
    }
}
