// The start: a short host that does iikoFront's part, loading the plugin and unloading it.
// iikoFront checks licence module 21016318 before it creates a plugin; this host begins behind that check.
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Both must be set before EntryPoint is built, because its constructor logs through
            // Log and reads Operations.
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new HostOperations(args);

            // Starts the plugin and stops it at once, as the tests do.
            new Plugin.EntryPoint().Dispose();
        }
    }

    public class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception.GetType().Name);
    }

    // answers the terminal, terminals group and restaurant named by the command line: TERMINAL GROUP RESTAURANT
    public class HostOperations : IOperationService
    {
        private readonly string[] names;

        public HostOperations(string[] names)
        {
            this.names = names;
        }

        /// <summary>
        /// Needs at least three arguments or throws IndexOutOfRangeException; every call makes a
        /// new Id.
        /// </summary>
        public Terminal GetHostTerminal() => new Terminal { Id = Guid.NewGuid(), Name = names[0] };
        public TerminalsGroup GetHostTerminalsGroup() => new TerminalsGroup { Id = Guid.NewGuid(), Name = names[1] };
        public Restaurant GetHostRestaurant() => new Restaurant { DepartmentId = Guid.NewGuid(), Name = names[2] };
    }
}
