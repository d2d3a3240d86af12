using UnityEngine;

/// <summary>
/// An object that can travel into pipes
/// </summary>
public interface ITravelAble
{
    Vector2 GetPosition();
    void SetPosition(Vector2 pos);
    void EnterPipe(Pipe pipe);
    /// <summary>
    /// Called by the pipe once its travel coroutine has finished.
    /// </summary>
    void ExitPipe(Pipe pipe);
}
