/*
 * Opens views as prefabs from Resources/Views/ under the canvas, keyed by ViewDefinition so each
 * id maps to one view, and updates every open view each frame. The canvas is sized to
 * targetScreenSize, and pixelsPerUnit relates that pixel height to the game camera's world height.
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewController : Controller
{
    public const string VIEWS_PATH = "Views/";

    public Canvas canvas;
    public Vector2 targetScreenSize = new Vector2(320, 568);
    // vertical offset of the game world from the bottom of the screen, in world units
    public float worldOffset;

    private Dictionary<ViewDefinition, View> m_openViews = new Dictionary<ViewDefinition, View>();

    public float screenHeight
    {
        get { return m_controller.GetController<GameScreen>().cam.orthographicSize * 2f; }
    }

    public float pixelsPerUnit
    {
        // Worked example: orthographic size 5 gives a height of 10 units, so 568 / 10 = 56.8
        // pixels per unit.
        get { return targetScreenSize.y / screenHeight; }
    }

    public override void Initialize()
    {
        base.Initialize();
        canvas.getRect().sizeDelta = targetScreenSize;
    }

    public T open<T>(ViewDefinition p_id) where T : View
    {
        View view;
        // A view destroyed elsewhere fails Unity's null check, so a new instance replaces its
        // entry.
        if (m_openViews.TryGetValue(p_id, out view) && view != null)
            return (T)view;

        T prefab = Resources.Load<T>(VIEWS_PATH + typeof(T).Name);
        T newView = Instantiate(prefab.gameObject, canvas.transform, false).GetComponent<T>();
        newView.name = typeof(T).Name;
        DebugConsole.Log("View: " + p_id);
        m_openViews[p_id] = newView;
        // initialize runs before open, so open can already use the cached controllers.
        newView.initialize(m_controller);
        newView.open();
        return newView;
    }

    public T getView<T>(ViewDefinition p_id) where T : View
    {
        View view;
        m_openViews.TryGetValue(p_id, out view);
        return view as T;
    }

    public bool close(ViewDefinition p_id)
    {
        View view;
        if (!m_openViews.TryGetValue(p_id, out view))
            return false;

        // The entry is dropped even when its view is already destroyed; that case returns false.
        m_openViews.Remove(p_id);
        if (view == null)
            return false;

        view.close();
        return true;
    }

    public void closeAllOpenViews()
    {
        // The keys are copied because close removes entries during the loop.
        foreach (ViewDefinition id in new List<ViewDefinition>(m_openViews.Keys))
            close(id);
    }

    void Update()
    {
        // Iterates a snapshot because a view's update may open or close views. The lookup skips
        // entries closed or replaced earlier in the same pass.
        foreach (KeyValuePair<ViewDefinition, View> pair in new List<KeyValuePair<ViewDefinition, View>>(m_openViews))
        {
            View view;
            if (m_openViews.TryGetValue(pair.Key, out view) && view == pair.Value && view != null)
                view.update(Time.deltaTime);
        }
    }
}
