/*
 * Builds one content set per skin, loads each at start-up and serves them by skin value.
 * Initialise must run first; before it, GetContentSet meets a null dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Services.Content;

public class ContentService : IHostedService
{
    private Dictionary<Skins, IContent> _contentSets;

    public ContentService()
    {
    }

    public void Initialise(GameObject gameObject)
    {
        _contentSets = new Dictionary<Skins, IContent>();
        _contentSets.Add(Skins.DEFAULT, new ContentDefault());
        _contentSets.Add(Skins.ANIMAL, new ContentAnimal());
        _contentSets.Add(Skins.EMOJI, new ContentEmoji());
        _contentSets.Add(Skins.CRAFT, new ContentCraft());
        _contentSets.Add(Skins.NEON, new ContentNeon());
        _contentSets.Add(Skins.SHADOW, new ContentShadow());
        _contentSets.Add(Skins.WAVEY, new ContentWavey());
        _contentSets.Add(Skins.PLATFORM, new ContentPlatform());

        // A failed Load is only logged. The set stays registered and may hold null sprites.
        foreach (var pair in _contentSets)
        {
            bool result = pair.Value.Load();
            if (!result)
            {
                Debug.LogError("Content Not Loaded Correct: " + pair.Key);
            }
        }
    }

    public IContent GetContentSet(Skins type)
    {
        // Indexing throws KeyNotFoundException for a skin with no registered set.
        return _contentSets[type];
    }

    public void Update(float elapsedTime)
    {
    }
}
