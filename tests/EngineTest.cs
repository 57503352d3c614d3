using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using ZenteNo.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenteNo.Tests
{
    /// <summary>
    /// Each test starts from a clean engine, the start's prefabs and levels, the scripts' statics
    /// as at load, an empty data folder, and the server replacement on 127.0.0.1 as the proxy.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        static readonly List<KeyValuePair<FieldInfo, object>> Statics = SnapshotStatics();
        protected static readonly AppServer.Server Server = StartServer();
        protected readonly string DataFolder;
        readonly StringWriter _log = new StringWriter();
        readonly TextWriter _console = Console.Out;

        protected EngineTest()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "zenteno-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Restart();
            Console.SetOut(_log);
        }

        /// <summary>
        /// The app starts anew on the same device: the scripts' statics as at load, a clean engine,
        /// the start's prefabs and levels, and the same data folder.
        /// </summary>
        protected void Restart()
        {
            foreach (var pair in Statics)
            {
                var list = pair.Value as IList;
                if (list != null && pair.Value.GetType().IsGenericType)
                    list.Clear();
                else
                    pair.Key.SetValue(null, pair.Value);
            }
            Host.Reset();
            Example.Program.Setup(DataFolder, "http://127.0.0.1:" + Server.Port + "/");
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Host.Reset();
            Directory.Delete(DataFolder, true);
        }

        /// <summary>
        /// What the scripts and the engine printed during the test.
        /// </summary>
        protected string Log { get { return _log.ToString(); } }

        protected static GameObject Find(string name)
        {
            var go = GameObject.Find(name);
            Assert.True(go != null, "no active object " + name);
            return go;
        }

        protected static T Find<T>(string name) where T : Component
        {
            return Find(name).GetComponent<T>();
        }

        /// <summary>
        /// Loads a level as the engine would, with the manager already started.
        /// </summary>
        protected static void Load(string level)
        {
            Application.LoadLevel(level);
            Host.Frame(0.02f);
        }

        protected static void Do(params string[] lines)
        {
            foreach (var line in lines)
                Host.Command(line);
        }

        static AppServer.Server StartServer()
        {
            var server = new AppServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), "demo-key");
            server.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port + "/");
            return server;
        }

        static List<KeyValuePair<FieldInfo, object>> SnapshotStatics()
        {
            var result = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var type in typeof(ApplicationManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral)
                        result.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
            }
            return result;
        }
    }
}
