/*
 * Startup object that records the application hooks ArcGIS passes to the add-in, so static code
 * such as ArcMap.Application can fetch a hook by interface type. The first instance to initialize
 * becomes the shared manager holding the hook list; later instances only append their hook to it.
 * Shutdown clears the manager, so lookups after it return null.
 */
#pragma warning disable 1591

namespace EGISGatewayAddIn.Internal
{
    using ESRI.ArcGIS.Desktop.AddIns;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Designates an add-in application object.
    /// </summary>
    [StartupObject()]
    [DebuggerNonUserCode()]
    public sealed class AddInStartupObject : AddInEntryPoint
    {
        #region Private members

        private static AddInStartupObject _sAddInHostManager;
        private List<object> m_addinHooks = null;

        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public AddInStartupObject()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode()]
        protected override bool Initialize(object hook)
        {
            // Only the first call finds no manager; later calls return false and add their hook to
            // the first instance's list, skipping duplicates.
            bool initialized = _sAddInHostManager == null;
            if (initialized)
            {
                _sAddInHostManager = this;
                m_addinHooks = new List<object>();
                m_addinHooks.Add(hook);
            }
            else
            {
                if (!_sAddInHostManager.m_addinHooks.Contains(hook))
                    _sAddInHostManager.m_addinHooks.Add(hook);
            }
            return initialized; //return true if it is the initial loading of the add-in; return false if it is subsequent loading(s)
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode()]
        protected override void Shutdown()
        {
            _sAddInHostManager = null;
            m_addinHooks = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode()]
        internal static T GetHook<T>() where T : class
        {
            if (_sAddInHostManager != null)
            {
                // Returns the first hook, in registration order, that is a T; null when none
                // matches.
                foreach (object o in _sAddInHostManager.m_addinHooks)
                {
                    if (o is T)
                        return o as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Null before the first Initialize and after Shutdown.
        /// </summary>
        public static AddInStartupObject GetThis()
        {
            return _sAddInHostManager;
        }
    }
}

#pragma warning restore 1591
