using System;

namespace C2Common
{
    // ISSUE: NPIV2 - now C2 components can support settings persistence

    /// <summary>
    /// This interface allows a window (especially in a case of a
    /// user control) persist its own settings.
    /// </summary>
    public interface IPersistWindow
    {
        /// <summary>
        /// Some windows might have state persistence logic. Anyway every
        /// control may need some identification alogn with its state.
        /// </summary>
        String PersistWindowID { get;}
    }
}
