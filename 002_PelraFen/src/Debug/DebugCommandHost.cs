/*
 * Debug console contracts: a callback signature for commands and the kinds of message. An
 * executioner runs a command string, and a listener receives echoed text. A host combines both
 * with command registration, listener registration and a push/pop pair for swapping executioners.
 */
using System.Collections.Generic;

namespace PelraFen.Debug
{
    public delegate void DebugCommandExecute(IDebugCommandHost host, string command, IList<string> arguments);
    
    public enum DebugCommandMessage
    {
        /// <summary>
        /// Sequential values, not bit flags.
        /// </summary>
        Standard = 0x01,
        Error    = 0x02,
        Warning  = 0x03
    }

    public interface IDebugCommandExecutioner
    {
        void ExecuteCommand(string command);
    }

    public interface IDebugCommandHost : IDebugEchoListner , IDebugCommandExecutioner
    {
        void RegisterCommand(string command, string description, DebugCommandExecute callback);
        void UnregisterCommand(string command);
        
        void Echo(string text);
        void EchoWarning(string text);
        void EchoError(string text);

        void RegisterEchoListner(IDebugEchoListner listner);
        void UnregisterEchoListner(IDebugEchoListner listner);

        void PushExecutioner(IDebugCommandExecutioner executioner);
        void PopExecutioner();
    }

    public interface IDebugEchoListner
    {
        void Echo(DebugCommandMessage messageType, string text);
    }
}
