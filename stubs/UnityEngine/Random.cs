// Stand-in for UnityEngine.Random: the engine's global random numbers (xorshift128, repeatable when seeded).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State sState = Seeded(Environment.TickCount);
        private static int sSeed;

        private static State Seeded(int seed)
        {
            State s;
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        public static void InitState(int seed)
        {
            sSeed = seed;
            sState = Seeded(seed);
        }

        public static int seed
        {
            get { return sSeed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { return sState; }
            set { sState = value; }
        }

        private static uint NextUInt()
        {
            uint t = sState.s0 ^ (sState.s0 << 11);
            sState.s0 = sState.s1;
            sState.s1 = sState.s2;
            sState.s2 = sState.s3;
            sState.s3 = sState.s3 ^ (sState.s3 >> 19) ^ t ^ (t >> 8);
            return sState.s3;
        }

        // A float in [0, 1], both ends included.
        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        // A float in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // An int in [min, max) (max excluded); min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max)
            {
                uint span = (uint)((long)max - min);
                return (int)(min + NextUInt() % span);
            }
            uint back = (uint)((long)min - max);
            return (int)(min - NextUInt() % back);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value, u3 = value;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(
                    a * (float)Math.Sin(2 * Math.PI * u2), a * (float)Math.Cos(2 * Math.PI * u2),
                    b * (float)Math.Sin(2 * Math.PI * u3), b * (float)Math.Cos(2 * Math.PI * u3));
            }
        }

        public static Quaternion rotationUniform => rotation;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
