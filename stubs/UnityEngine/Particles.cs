// Stand-in for Unity's ParticleSystem: plain, nothing is drawn or moved. Play/Stop/Emit set
// isPlaying/isEmitting and keep a list of particles (Emit adds them at the system's position, up
// to maxParticles); GetParticles/SetParticles read and replace that list. The modules (main,
// emission) are structs that write through to their system, so `var m = ps.main; m.x = v;`
// changes the system. Written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        readonly List<Particle> particles = new List<Particle>();
        readonly int maxParticlesValue = 1000;
        readonly float durationValue = 5f;
        float startSizeMultiplierValue = 1f;
        MinMaxGradient startColorValue = Color.white;
        bool emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public bool isEmitting { get; private set; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { isPlaying = true; isEmitting = emissionEnabled; }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            isPlaying = false;
            isEmitting = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particles.Clear();
        }

        public void Emit(int count)
        {
            Vector3 at = transform == null ? Vector3.zero : transform.position;
            for (int i = 0; i < count && particles.Count < maxParticlesValue; i++)
                particles.Add(new Particle { position = at, startColor = new Color32(255, 255, 255, 255) });
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) this.particles.Add(particles[i]);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public int maxParticles { get { return system.maxParticlesValue; } }
            public float duration { get { return system.durationValue; } }
            public float startSizeMultiplier { get { return system.startSizeMultiplierValue; } set { system.startSizeMultiplierValue = value; } }
            public MinMaxGradient startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }
        }

        /// <summary>Plain: one colour (the only form the game gives).</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; system.isEmitting = value && system.isPlaying; } }
        }
    }
}
