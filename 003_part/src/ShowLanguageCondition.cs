/*
 * Hides or destroys this object unless the current translation language is listed in
 * showForLanguage. With destroyIfNotShow set, Awake destroys an object whose language does not
 * match. Otherwise each OnEnable checks the language again and turns box colliders and renderers
 * off or back on. Hiding records the components it switched off, and showing again turns back on
 * only those. Child objects that carry their own ShowGameCondition are left untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ShowLanguageCondition : ShowGameCondition
{
    public string[] showForLanguage;

    public bool destroyIfNotShow;

    /// <summary>
    /// Starts true because the object is visible before any check, and a request for the state it
    /// is already in is ignored.
    /// </summary>
    protected bool currEnabled = true;

    /// <summary>
    /// Holds the components switched off by the last hide, so the next show restores exactly these.
    /// </summary>
    protected List<UnityEngine.BoxCollider> disabledColliders = new List<UnityEngine.BoxCollider>();

    protected List<UnityEngine.Renderer> disabledRenderers = new List<UnityEngine.Renderer>();

    private bool firstCheck = true;

    public override void Awake()
    {
        if (destroyIfNotShow)
        {
            UpdateShow(true);
        }
    }
    
    public override void OnEnable()
    {
        UpdateShow(false);
    }
    
    /// <summary>
    /// Matching is ordinal and case-insensitive, and an empty showForLanguage never matches, so the
    /// object is hidden or destroyed. With fromAwake true only the destroy branch can run, and
    /// visibility changes are left to OnEnable.
    /// </summary>
    public override void UpdateShow(bool fromAwake)
    {
        bool enable = false;
        for (int i = 0; i < showForLanguage.Length; i++)
        {
            if (String.Equals(showForLanguage[i], Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase))
            {
                enable = true;
                break;
            }
        }
        if (enable)
        {
            if (!fromAwake)
            {
                EnableCollidersAndRenderers(true);
            }
        }
        else if (destroyIfNotShow)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else if (!fromAwake)
        {
            EnableCollidersAndRenderers(false);
        }
    }

    private void EnableCollidersAndRenderers(bool enable)
    {
        UnityEngine.BoxCollider boxCollider = null;
        UnityEngine.Renderer renderer = null;
        int i = 0;
        if (enable == currEnabled)
        {
            return;
        }
        currEnabled = enable;
        if (!enable)
        {
            disabledColliders.Clear();
            UnityEngine.Component[] components = GetComponents(typeof(UnityEngine.BoxCollider));
            foreach (object component in components)
            {
                boxCollider = (UnityEngine.BoxCollider)((!(component is UnityEngine.BoxCollider)) ? Boo.Lang.Runtime.RuntimeServices.Coerce(component, typeof(UnityEngine.BoxCollider)) : component);
                boxCollider.enabled = false;
                disabledColliders.Add(boxCollider);
            }
            // The children search includes inactive objects and this object itself. This object is
            // skipped there because this component is itself a ShowGameCondition, so its colliders
            // are not added twice. Child objects with their own ShowGameCondition are left alone.
            components = GetComponentsInChildren(typeof(UnityEngine.BoxCollider), true);
            IEnumerator enumerator = components.GetEnumerator();
            while (enumerator.MoveNext())
            {
                object component = enumerator.Current;
                boxCollider = (UnityEngine.BoxCollider)((!(component is UnityEngine.BoxCollider)) ? Boo.Lang.Runtime.RuntimeServices.Coerce(component, typeof(UnityEngine.BoxCollider)) : component);
                if (boxCollider.gameObject.GetComponent(typeof(ShowGameCondition)) == null)
                {
                    boxCollider.enabled = false;
                    disabledColliders.Add(boxCollider);
                }
            }
            disabledRenderers.Clear();
            components = GetComponents(typeof(UnityEngine.Renderer));
            IEnumerator enumerator2 = components.GetEnumerator();
            while (enumerator2.MoveNext())
            {
                object component = enumerator2.Current;
                renderer = (UnityEngine.Renderer)((!(component is UnityEngine.Renderer)) ? Boo.Lang.Runtime.RuntimeServices.Coerce(component, typeof(UnityEngine.Renderer)) : component);
                renderer.enabled = false;
                disabledRenderers.Add(renderer);
            }
            // Renderers are filtered the same way as colliders.
            components = GetComponentsInChildren(typeof(UnityEngine.Renderer), true);
            IEnumerator enumerator3 = components.GetEnumerator();
            while (enumerator3.MoveNext())
            {
                object component = enumerator3.Current;
                renderer = (UnityEngine.Renderer)((!(component is UnityEngine.Renderer)) ? Boo.Lang.Runtime.RuntimeServices.Coerce(component, typeof(UnityEngine.Renderer)) : component);
                if (renderer.gameObject.GetComponent(typeof(ShowGameCondition)) == null)
                {
                    renderer.enabled = false;
                    disabledRenderers.Add(renderer);
                }
            }
            return;
        }
        // The lists are cleared after restoring, so a later hide starts from a fresh search.
        i = 0;
        while (i < disabledColliders.Count)
        {
            // Entries destroyed since the hide test false and are skipped.
            if (disabledColliders[i])
            {
                disabledColliders[i].enabled = true;
            }
            i++;
        }
        disabledColliders.Clear();
        i = 0;
        while (i < disabledRenderers.Count)
        {
            if (disabledRenderers[i])
            {
                disabledRenderers[i].enabled = true;
            }
            i++;
        }
        disabledRenderers.Clear();
    }

    public override void Main()
    {
    }
}
