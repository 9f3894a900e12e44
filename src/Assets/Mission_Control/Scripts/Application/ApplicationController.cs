/*
 * Builds the app's controllers and starts them: each concrete, most-derived Controller type in
 * this assembly is instantiated from a Resources prefab as a child of this singleton. Start then
 * runs three passes over all of them in name order: OnApplicationAwake, Initialize, then
 * OnApplicationStart. Only after that does it enter the loading state. GetController looks up by
 * exact type first and falls back to the first controller assignable to the requested type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationController : Singleton<ApplicationController>
{
    public const string CONTROLLERS_PATH = "Controllers/";

    private Dictionary<Type, Controller> m_controllers = new Dictionary<Type, Controller>();
    private List<Controller> m_controllerList = new List<Controller>();

    void Start()
    {
        createControllers();

        // data first (DataController loads in OnApplicationAwake), then the controllers' references, then their start
        foreach (Controller controller in m_controllerList)
            controller.OnApplicationAwake();
        foreach (Controller controller in m_controllerList)
            controller.Initialize();
        foreach (Controller controller in m_controllerList)
            controller.OnApplicationStart();

        // Requested only after all three passes, so every controller has its references and has
        // started.
        GetController<StateController>().changeState(StateDefinition.LOADING);
    }

    private void createControllers()
    {
        List<Type> types = new List<Type>();
        foreach (Type type in typeof(ApplicationController).Assembly.GetTypes())
        {
            if (typeof(Controller).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition)
                types.Add(type);
        }
        // Keeps only the most-derived types: any type that another listed type inherits from is
        // dropped. If A and B : A both exist, only B is created.
        types.RemoveAll(t => types.Exists(other => other != t && t.IsAssignableFrom(other)));
        // Ordinal name sorting fixes the order in which the three passes reach the controllers.
        types.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));

        foreach (Type type in types)
        {
            if (m_controllers.ContainsKey(type))
                continue;

            // Each prefab is expected at Resources/Controllers/<type name>, carrying a component
            // of that type.
            Component prefab = (Component)Resources.Load(CONTROLLERS_PATH + type.Name, type);
            Controller controller = (Controller)Instantiate(prefab.gameObject, transform).GetComponent(type);
            controller.name = type.Name;
            m_controllers[type] = controller;
            m_controllerList.Add(controller);
        }
    }

    public T GetController<T>() where T : Controller
    {
        Controller controller;
        if (m_controllers.TryGetValue(typeof(T), out controller))
            return (T)controller;

        // Fallback for base-type requests: returns the first match in name order, or null when
        // none matches.
        foreach (Controller c in m_controllerList)
        {
            if (c is T)
                return (T)c;
        }
        return null;
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
