/*
 * Screens are created on first open, one object per screen type under this one, then kept and
 * reused, so init runs once per type and openScreen runs on every visit. Opening a screen closes
 * the current one first and records its type in previousScreen, which back buttons return to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Opens one screen at a time and hands it the mouse each frame.
public class MGMenuSystem : MonoBehaviour
{
    public static MGMenuSystem instance;
    public MGUIScreenBase currentScreen;
    public Type previousScreen;

    Dictionary<Type, MGUIScreenBase> _screens = new Dictionary<Type, MGUIScreenBase>();
    Vector3 _lastMousePosition;

    void Awake()
    {
        instance = this;
    }

    public void openUIScreen<T>(string customInput = null)
    {
        openUIScreen(typeof(T), customInput);
    }

    public void openUIScreen(Type inType, string customInput)
    {
        closeUIScreen();
        if (!_screens.ContainsKey(inType))
        {
            GameObject tObj = new GameObject(inType.Name);
            tObj.transform.SetParent(transform);
            _screens[inType] = (MGUIScreenBase)tObj.AddComponent(inType);
            _screens[inType].init();
        }
        currentScreen = _screens[inType];
        currentScreen.customInputVal = customInput ?? string.Empty;
        currentScreen.openScreen();
    }

    public void closeUIScreen()
    {
        if (currentScreen != null)
        {
            previousScreen = currentScreen.GetType();
            currentScreen.closeScreen();
            currentScreen = null;
        }
    }

    void Update()
    {
        Vector3 tPosition = Input.mousePosition;
        if (currentScreen != null)
        {
            // At most one event goes out per frame: a press wins over a release, and a release
            // over a drag. A drag is sent only while the button is held and the pointer has moved
            // since the last frame.
            if (Input.GetMouseButtonDown(0))
            {
                currentScreen.handleDown(0, tPosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                currentScreen.handleUp(0, tPosition);
            }
            else if (Input.GetMouseButton(0) && (tPosition - _lastMousePosition).magnitude > 0.0F)
            {
                currentScreen.handleMoved(tPosition - _lastMousePosition, 0, tPosition);
            }
        }
        // This is updated every frame, even with no screen open, so a drag never measures from a
        // stale point.
        _lastMousePosition = tPosition;
    }
}
