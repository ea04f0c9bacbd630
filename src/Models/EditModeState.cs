/*
 * Broadcasts edit-mode switches: SetEditMode raises OnEditMode with the given value on every call,
 * without storing it.
 */
using System;

namespace Silver.Blazor.Models
{
    public class EditModeState
    {
        public event Action<bool> OnEditMode;

        public void SetEditMode(bool state)
        {
            NotifyStateChanged(state);
        }

        private void NotifyStateChanged(bool state)
        {
            OnEditMode?.Invoke(state);
        }
    }
}
