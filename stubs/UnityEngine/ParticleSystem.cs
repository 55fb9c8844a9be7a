// Stand-in for UnityEngine.ParticleSystem: an emitter's settings and play state (no particles are
// simulated). While playing it counts as alive; after Stop its particles live out startLifetime.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2,
    }

    public sealed class ParticleSystem : Component
    {
        private enum PlayState { Unstarted, Playing, Paused, Stopped }

        private PlayState m_State = PlayState.Unstarted;
        private float m_StartTime;
        private float m_StopTime;
        private float m_PausedElapsed;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public uint randomSeed { get; set; }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        /// <summary>
        /// Always 0 here, since no particles are simulated. Unity reports the number of particles
        /// currently alive.
        /// </summary>
        public int particleCount => 0;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // A system with playOnAwake counts as started when first looked at.
        private void Touch()
        {
            if (m_State == PlayState.Unstarted && playOnAwake && gameObject != null && gameObject.activeInHierarchy)
            {
                m_State = PlayState.Playing;
                m_StartTime = Time.time;
            }
        }

        private float Elapsed()
        {
            if (m_State == PlayState.Paused) return m_PausedElapsed;
            if (m_State == PlayState.Playing) return (Time.time - m_StartTime) * playbackSpeed;
            return 0f;
        }

        public float time
        {
            get
            {
                Touch();
                float t = Elapsed();
                return loop && duration > 0f ? t % duration : System.Math.Min(t, duration);
            }
            set
            {
                Touch();
                m_StartTime = Time.time - value / (playbackSpeed != 0f ? playbackSpeed : 1f);
                m_PausedElapsed = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Touch();
                if (m_State != PlayState.Playing) return false;
                return loop || Elapsed() < startDelay + duration + startLifetime;
            }
        }

        public bool isEmitting
        {
            get
            {
                Touch();
                return m_State == PlayState.Playing && (loop || Elapsed() < startDelay + duration);
            }
        }

        public bool isPaused { get { Touch(); return m_State == PlayState.Paused; } }
        public bool isStopped { get { Touch(); return m_State == PlayState.Stopped || m_State == PlayState.Unstarted || (m_State == PlayState.Playing && !isPlaying); } }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                yield return this;
                yield break;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) yield return p;
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.PlayOne();
        }

        private void PlayOne()
        {
            if (m_State == PlayState.Paused)
            {
                m_StartTime = Time.time - m_PausedElapsed / (playbackSpeed != 0f ? playbackSpeed : 1f);
            }
            else if (m_State != PlayState.Playing || !isPlaying)
            {
                m_StartTime = Time.time;
            }
            m_State = PlayState.Playing;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Touch();
                bool wasEmitting = p.m_State == PlayState.Playing;
                p.m_State = PlayState.Stopped;
                p.m_StopTime = wasEmitting && stopBehavior == ParticleSystemStopBehavior.StopEmitting ? Time.time : float.NegativeInfinity;
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Touch();
                if (p.m_State != PlayState.Playing) continue;
                p.m_PausedElapsed = p.Elapsed();
                p.m_State = PlayState.Paused;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_StopTime = float.NegativeInfinity;
        }

        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_State = PlayState.Paused;
                p.m_PausedElapsed = restart ? t : p.Elapsed() + t;
            }
        }

        /// <summary>
        /// Does nothing here. Unity emits count particles at once.
        /// </summary>
        public void Emit(int count) { }

        public bool IsAlive() => IsAlive(true);

        // Emitting, or particles emitted before a Stop still within their lifetime.
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.AliveOne()) return true;
            }
            return false;
        }

        private bool AliveOne()
        {
            Touch();
            switch (m_State)
            {
                case PlayState.Playing: return isPlaying;
                case PlayState.Paused: return true;
                case PlayState.Stopped: return Time.time - m_StopTime < startLifetime;
                default: return false;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.duration; } set { m_System.duration = value; } }
            public bool loop { get { return m_System.loop; } set { m_System.loop = value; } }
            public bool playOnAwake { get { return m_System.playOnAwake; } set { m_System.playOnAwake = value; } }
            /// <summary>
            /// These setters keep only value.constant, so a two-constant curve keeps just its max.
            /// Unity stores the whole curve or range.
            /// </summary>
            public MinMaxCurve startDelay { get { return m_System.startDelay; } set { m_System.startDelay = value.constant; } }
            public MinMaxCurve startLifetime { get { return m_System.startLifetime; } set { m_System.startLifetime = value.constant; } }
            public MinMaxCurve startSpeed { get { return m_System.startSpeed; } set { m_System.startSpeed = value.constant; } }
            public MinMaxCurve startSize { get { return m_System.startSize; } set { m_System.startSize = value.constant; } }
            /// <summary>
            /// Only value.color is kept, which for a two-color gradient is its max. Unity keeps
            /// both colors.
            /// </summary>
            public MinMaxGradient startColor { get { return m_System.startColor; } set { m_System.startColor = value.color; } }
            public MinMaxCurve gravityModifier { get { return m_System.gravityModifier; } set { m_System.gravityModifier = value.constant; } }
            public float simulationSpeed { get { return m_System.playbackSpeed; } set { m_System.playbackSpeed = value; } }
            public int maxParticles { get { return m_System.maxParticles; } set { m_System.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_System.simulationSpace; } set { m_System.simulationSpace = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.enableEmission; } set { m_System.enableEmission = value; } }
            public MinMaxCurve rateOverTime { get { return m_System.emissionRate; } set { m_System.emissionRate = value.constant; } }
            public float rateOverTimeMultiplier { get { return m_System.emissionRate; } set { m_System.emissionRate = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constant = max;
                constantMin = min;
                constantMax = max;
            }

            /// <summary>
            /// Returns constant for any time here. Unity evaluates the curve or range for the given
            /// time.
            /// </summary>
            public float Evaluate(float time) => constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                this.color = color;
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                color = max;
                colorMin = min;
                colorMax = max;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
