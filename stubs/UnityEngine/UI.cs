// Stand-in for Unity's UI (UnityEngine.UI, .EventSystems, .Events) and UnityWebRequest
// (UnityEngine.Networking), written for these scripts. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        readonly List<(Object target, string method)> persistentCalls = new List<(Object, string)>();

        // Host: a call saved with the scene or prefab; a copy of the object calls its copy of the target.
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add((target, methodName));
        }

        internal UnityEvent CopyFor(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var call in persistentCalls)
            {
                copy.persistentCalls.Add((remap(call.target), call.method));
            }
            return copy;
        }

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in persistentCalls)
            {
                Engine.Call(call.target, call.method, null);
            }
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        /// <summary>
        /// The first read creates an EventSystem here, so current is never null; in Unity it is
        /// null until an active EventSystem exists in the scene.
        /// </summary>
        public static EventSystem current
        {
            get { return _current ?? (_current = new EventSystem()); }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        // Host: a tap on the object as the input module makes it: press in one frame, release in
        // the next, each asking every raycast filter on the object and its parents. When both hit,
        // the object becomes the selected one and the Button it is on gets the click.
        public static bool Click(GameObject target)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.SetMouseButton(0, true);
            bool pressed = Raycast(target);
            Engine.Frame();
            Input.SetMouseButton(0, false);
            bool hit = Raycast(target) && pressed;
            if (hit)
            {
                current.SetSelectedGameObject(target);
                for (Transform t = target.transform; t != null; t = t.parent)
                {
                    Button button = t.GetComponent<Button>();
                    if (button != null && button.isActiveAndEnabled)
                    {
                        button.onClick.Invoke();
                        break;
                    }
                }
            }
            Engine.Frame();
            return hit;
        }

        /// <summary>
        /// The pointer is never tested against the Graphic's rect or against what lies on top of
        /// it, unlike Unity's GraphicRaycaster. Only activeInHierarchy, raycastTarget and the
        /// filters decide.
        /// </summary>
        static bool Raycast(GameObject target)
        {
            Graphic graphic = target == null ? null : target.GetComponent<Graphic>();
            if (graphic == null || !target.activeInHierarchy || !graphic.raycastTarget)
            {
                return false;
            }
            bool valid = true;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (ICanvasRaycastFilter filter in t.gameObject.GetComponents<ICanvasRaycastFilter>())
                {
                    if (!(filter is Behaviour b) || b.isActiveAndEnabled)
                    {
                        valid &= filter.IsRaycastLocationValid(Input.mousePosition, Camera.main);
                    }
                }
            }
            return valid;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField]
        Color m_Color = Color.white;
        [SerializeField]
        bool m_RaycastTarget = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }

    /// <summary>
    /// This Image implements no ICanvasRaycastFilter, so alphaHitTestMinimumThreshold never changes
    /// a raycast; Unity's Image uses it to drop hits on transparent pixels.
    /// </summary>
    public class Image : Graphic
    {
        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float alphaHitTestMinimumThreshold
        {
            get { return m_AlphaHitTestMinimumThreshold; }
            set { m_AlphaHitTestMinimumThreshold = value; }
        }
    }

    public class Button : EventSystems.UIBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    /// <summary>
    /// Spacing is only stored and no children are arranged, unlike Unity, which lays them out in a
    /// row.
    /// </summary>
    public class HorizontalLayoutGroup : EventSystems.UIBehaviour
    {
        [SerializeField]
        float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request times out after 10 seconds in this stub, whereas Unity's default timeout
        /// of 0 sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;

        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        // The request is made over real HTTP; it completes before the coroutine's next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose()
        {
        }
    }
}
