using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the views by their ViewDefinition id. Opening makes the view from its prefab
/// "Views/ClassName" under Resources, as the top child of the canvas, and initializes and opens it; while open,
/// the same view is returned and updated each frame; closing lets it close (and go) and forgets it.
/// </summary>
public class ViewController : Controller
{
    public const string VIEWS_PATH = "Views/";

    // UI canvas of the views
    public Canvas canvas;
    // size of the screen in UI units
    public Vector2 targetScreenSize = new Vector2(320, 568);
    // vertical offset of the game world from the bottom of the screen, in world units
    public float worldOffset;

    private Dictionary<ViewDefinition, View> m_openViews = new Dictionary<ViewDefinition, View>();

    /// <summary>
    /// Height of the screen in world units.
    /// </summary>
    public float screenHeight
    {
        get { return m_controller.GetController<GameScreen>().cam.orthographicSize * 2f; }
    }

    /// <summary>
    /// UI units per world unit.
    /// </summary>
    public float pixelsPerUnit
    {
        get { return targetScreenSize.y / screenHeight; }
    }

    public override void Initialize()
    {
        base.Initialize();
        canvas.getRect().sizeDelta = targetScreenSize;
    }

    /// <summary>
    /// Opens the view, or gets it if it is open already.
    /// </summary>
    public T open<T>(ViewDefinition p_id) where T : View
    {
        View view;
        if (m_openViews.TryGetValue(p_id, out view) && view != null)
            return (T)view;

        T prefab = Resources.Load<T>(VIEWS_PATH + typeof(T).Name);
        T newView = Instantiate(prefab.gameObject, canvas.transform, false).GetComponent<T>();
        newView.name = typeof(T).Name;
        DebugConsole.Log("View: " + p_id);
        m_openViews[p_id] = newView;
        newView.initialize(m_controller);
        newView.open();
        return newView;
    }

    /// <summary>
    /// Gets the open view, or null if it is not open.
    /// </summary>
    public T getView<T>(ViewDefinition p_id) where T : View
    {
        View view;
        m_openViews.TryGetValue(p_id, out view);
        return view as T;
    }

    /// <summary>
    /// Closes the view if it is open; tells whether it was.
    /// </summary>
    public bool close(ViewDefinition p_id)
    {
        View view;
        if (!m_openViews.TryGetValue(p_id, out view))
            return false;

        m_openViews.Remove(p_id);
        if (view == null)
            return false;

        view.close();
        return true;
    }

    public void closeAllOpenViews()
    {
        foreach (ViewDefinition id in new List<ViewDefinition>(m_openViews.Keys))
            close(id);
    }

    void Update()
    {
        foreach (KeyValuePair<ViewDefinition, View> pair in new List<KeyValuePair<ViewDefinition, View>>(m_openViews))
        {
            View view;
            if (m_openViews.TryGetValue(pair.Key, out view) && view == pair.Value && view != null)
                view.update(Time.deltaTime);
        }
    }
}
