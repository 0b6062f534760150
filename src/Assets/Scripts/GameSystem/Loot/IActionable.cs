using System;

namespace Types
{
    /// <summary>
    /// Something that performs an action when asked and tells when the action is done (a LootHost giving its loot).
    /// </summary>
    public interface IActionable
    {
        event Action<IActionable> ActionComplete;

        bool HasAction();

        void DoAction();
    }
}
