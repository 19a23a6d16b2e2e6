using UnityEngine;

/// <summary>
/// A service hosted by ServiceManager: Initialise runs once, in registration order, on the
/// persistent object, and Update runs every frame with the seconds since the scene loaded.
/// </summary>
public interface IHostedService
{
    void Initialise(GameObject gameObject);
    void Update(float elapsedTime);
}
