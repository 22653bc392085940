using System;
using System.Collections.Generic;

namespace Alvovio.Help
{
    /// <summary>
    /// Work that a run relaunched after a reboot does first.
    /// </summary>
    public interface IPostRebootCleanup
    {
        void PostRebootCleanup();
    }

    /// <summary>
    /// Lets the program choose the class that does a job the shared code asks for by interface:
    /// Register names the class, Create makes one.
    /// </summary>
    public static class SdFactory
    {
        static readonly Dictionary<Type, Func<object>> _Registrations = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// TImplementation is made for TInterface from now on; a later registration replaces it.
        /// </summary>
        public static void Register<TInterface, TImplementation>() where TImplementation : TInterface, new()
        {
            lock (_Registrations)
            {
                _Registrations[typeof(TInterface)] = () => new TImplementation();
            }
        }

        /// <summary>
        /// A new object of the class registered for TInterface, or null when none is registered.
        /// </summary>
        public static TInterface Create<TInterface>() where TInterface : class
        {
            Func<object> create;
            lock (_Registrations)
            {
                if (!_Registrations.TryGetValue(typeof(TInterface), out create))
                {
                    return null;
                }
            }
            return (TInterface)create();
        }

        public static bool IsRegistered<TInterface>()
        {
            lock (_Registrations)
            {
                return _Registrations.ContainsKey(typeof(TInterface));
            }
        }
    }
}
