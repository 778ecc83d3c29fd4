// Stand-in for the SingleInstance<TApplication> and ISingleInstanceApp classes of Microsoft's WPF single-instance
// sample, which no package serves. Only what ValneNex's App calls: a named mutex decides the first instance, and a
// later instance hands its command line to the first one over a named pipe, where it reaches
// ISingleInstanceApp.SignalExternalCommandLineArgs on the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex _singleInstanceMutex;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string name = uniqueName + Environment.UserName;
            string pipeName = name + ".pipe";

            bool firstInstance;
            _singleInstanceMutex = new Mutex(true, name, out firstInstance);
            if (firstInstance)
            {
                Thread listener = new Thread(() => ListenForArguments(pipeName)) { IsBackground = true };
                listener.Start();
            }
            else
            {
                SendArgumentsToFirstInstance(pipeName);
            }
            return firstInstance;
        }

        /// <summary>
        /// This stub's Cleanup only closes the mutex, and the listener thread keeps waiting on the
        /// pipe until the process ends, unlike the sample, whose Cleanup also unregisters its IPC
        /// channel.
        /// </summary>
        public static void Cleanup()
        {
            if (_singleInstanceMutex != null)
            {
                _singleInstanceMutex.Close();
                _singleInstanceMutex = null;
            }
        }

        private static void SendArgumentsToFirstInstance(string pipeName)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(3000);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        foreach (string arg in Environment.GetCommandLineArgs())
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void ListenForArguments(string pipeName)
        {
            while (true)
            {
                try
                {
                    List<string> args = new List<string>();
                    using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        using (StreamReader reader = new StreamReader(server))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                args.Add(line);
                            }
                        }
                    }

                    Application application = Application.Current;
                    if (application != null)
                    {
                        application.Dispatcher.BeginInvoke(new Action(() => ((TApplication)application).SignalExternalCommandLineArgs(args)));
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
