/*
 * Scene object that shows a piece of loot. When actioned, it hands the loot to the player through
 * the HUD callout, then reports completion, and it also announces its own destruction.
 */
using UnityEngine;
using Types;
using System;
using System.Collections;

public class LootHost : MonoBehaviour, IActionable
{
    private Loot _loot;
    public Loot Loot
    {
        get
        {
            return _loot;
        }
        set
        {
            _loot = value;
            // Renderer is set only in Awake, so loot assigned before Awake runs leaves the sprite
            // unchanged.
            if (_loot != null && Renderer != null)
            {
                Renderer.sprite = _loot.WorldIcon;
            }
        }
    }

    public SpriteRenderer Renderer
    {
        get;
        private set;
    }

    public Scaler Scaler
    {
        get;
        private set;
    }

    public event Action<IActionable> ActionComplete;
    public event Action Destroyed;

    public bool HasAction()
    {
        return true;
    }

    public void DoAction()
    {
        StartCoroutine(DoGiveLoot());
    }

    private IEnumerator DoGiveLoot()
    {
        // Hiding the sprite first leaves only the HUD callout visible while the loot is given, and
        // ActionComplete fires only after that callout routine finishes.
        Renderer.enabled = false;

        yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(this.Loot, transform);

        if (this.ActionComplete != null)
        {
            ActionComplete(this);
        }
    }

    void Awake()
    {
        Renderer = GetComponent<SpriteRenderer>();
        Scaler = GetComponent<Scaler>();
    }

    void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed();
        }
    }
}
