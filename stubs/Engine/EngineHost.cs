// Stand-in for the Unity player loop, driven by the host (a console program or a test): the single static entry
// that registers scenes, runs frames and resets the world. Not a Unity API.
// One RunFrame: pending Starts; FixedUpdate 0..n times (scaled time is accumulated; each fixed step is followed by
// the trigger checks, see Physics.cs); Update; coroutines; LateUpdate; EngineTick of engine components;
// WaitForEndOfFrame coroutines; then the due Destroy calls take effect. While Application.isPlaying is false (edit
// mode), FixedUpdate, Update and LateUpdate reach only [ExecuteInEditMode] scripts.
// A script exception (in a message, coroutine or EngineTick) is printed and recorded in ScriptExceptions, and the
// loop goes on, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of scaled time per FixedUpdate step.</summary>
        public static float FixedStep = 0.02f;

        /// <summary>Unscaled seconds per RunFrame.</summary>
        internal static float FrameTime = 1f / 30f;

        static string s_SaveFolder;

        /// <summary>Folder of the PlayerPrefs file and Application.persistentDataPath; default $ACES_SAVE_DIR or
        /// ~/.aces-wings-save.</summary>
        public static string SaveFolder
        {
            get
            {
                if (s_SaveFolder != null) return s_SaveFolder;
                string env = Environment.GetEnvironmentVariable("ACES_SAVE_DIR");
                return !string.IsNullOrEmpty(env) ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".aces-wings-save");
            }
            set
            {
                s_SaveFolder = string.IsNullOrEmpty(value) ? null : value;
                PlayerPrefs.DropCache();
            }
        }

        internal static int FrameCount { get; private set; }

        /// <summary>Scaled seconds since the world started (the last ResetWorld).</summary>
        public static float GameTime => (float)Time.s_Time;

        /// <summary>Unscaled seconds since the world started (the last ResetWorld): FrameTime per frame run.</summary>
        public static float RealTime => (float)Time.s_UnscaledTime;

        /// <summary>Exceptions thrown by scripts since the last ResetWorld (or Clear()).</summary>
        public static List<Exception> ScriptExceptions { get; } = new List<Exception>();

        /// <summary>Other stand-ins (ads, purchasing, analytics) clear their static state here.</summary>
        internal static event Action ResetHooks;

        internal static bool s_InFrame;
        internal static bool s_EndOfFrame;
        static double s_FixedAccumulator;

        /// <summary>Makes a scene loadable by index and name; build() creates its objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            Runtime.Registered[buildIndex] = (name, build);
        }

        public static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.RunFrame called from inside a frame.");
            s_InFrame = true;
            s_EndOfFrame = false;
            try
            {
                FrameCount++;
                Input.BeginFrame();
                float udt = FrameTime, dt = udt * Time.timeScale;
                Time.s_UnscaledDelta = udt;
                Time.s_Delta = dt;
                Time.s_UnscaledTime += udt;
                Time.s_Time += dt;

                Runtime.RunPendingStarts();

                s_FixedAccumulator += dt;
                if (FixedStep > 0f)
                {
                    while (s_FixedAccumulator >= FixedStep - 1e-7)
                    {
                        s_FixedAccumulator -= FixedStep;
                        Time.s_InFixed = true;
                        try
                        {
                            Runtime.CallAll(Runtime.FixedList, m => m.FixedUpdate);
                            Physics.Step();
                        }
                        finally { Time.s_InFixed = false; }
                    }
                }

                Runtime.CallAll(Runtime.UpdateList, m => m.Update);
                Coroutines.Step(false);
                Runtime.CallAll(Runtime.LateList, m => m.LateUpdate);
                Runtime.TickAll(dt, udt);
                s_EndOfFrame = true;
                Coroutines.Step(true);
                Runtime.ProcessDestroys();
            }
            finally
            {
                Input.EndFrame();
                Time.s_InFixed = false;
                s_InFrame = false;
                s_EndOfFrame = false;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs ceil(unscaledSeconds / FrameTime) frames.</summary>
        public static void RunSeconds(float unscaledSeconds)
        {
            if (FrameTime <= 0f) throw new InvalidOperationException("EngineHost.FrameTime must be positive.");
            RunFrames((int)Math.Ceiling(unscaledSeconds / FrameTime - 1e-4));
        }

        /// <summary>Forgets every object (including DontDestroyOnLoad ones; no messages run), loaded and registered
        /// scenes, coroutines and trigger state; resets time (timeScale 1, GameTime and RealTime 0), Input, Screen
        /// (1920x1080), Application.isEditor (false) and isPlaying (true); drops the PlayerPrefs cache; clears ScriptExceptions; invokes
        /// ResetHooks.</summary>
        public static void ResetWorld()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.ResetWorld called from inside a frame.");
            Runtime.ForgetAll();
            Coroutines.Clear();
            Physics.Reset();
            FrameCount = 0;
            s_FixedAccumulator = 0;
            Time.Reset();
            Input.Clear();
            Screen.width = 1920;
            Screen.height = 1080;
            Application.isEditor = false;
            Application.isPlaying = true;
            Application.LastOpenedURL = null;
            PlayerPrefs.DropCache();
            ScriptExceptions.Clear();
            ResetHooks?.Invoke();
        }

        internal static void ReportException(Exception e, Object context, string what)
        {
            ScriptExceptions.Add(e);
            string where = context is null ? what
                : context.GetType().Name + "." + what + " on '" + context.name + "'";
            Debug.LogError("Exception in " + where + ": " + e);
        }
    }
}
