// Stand-in for the PseudoRandom MersenneTwister class: an MT19937 generator written from the
// published algorithm (Matsumoto & Nishimura, 1998), seeded with the two 32-bit halves of the seed.
namespace PseudoRandom
{
    public class MersenneTwister
    {
        const int N = 624, M = 397;
        readonly uint[] mt = new uint[N];
        int index = N;

        public MersenneTwister(ulong seed)
        {
            InitByArray(new uint[] { (uint)seed, (uint)(seed >> 32) });
        }

        /// <summary>A uniformly distributed number in 0..n-1.</summary>
        public int genrand_N(int n)
        {
            // Drop the top remainder of the 2^32 range so every result is equally likely.
            ulong limit = (1UL << 32) - (1UL << 32) % (ulong)n;
            ulong r;
            do
                r = genrand_int32();
            while (r >= limit);
            return (int)(r % (ulong)n);
        }

        uint genrand_int32()
        {
            if (index >= N)
            {
                for (int k = 0; k < N; k++)
                {
                    uint y = (mt[k] & 0x80000000u) | (mt[(k + 1) % N] & 0x7fffffffu);
                    mt[k] = mt[(k + M) % N] ^ (y >> 1) ^ ((y & 1) != 0 ? 0x9908b0dfu : 0u);
                }
                index = 0;
            }
            uint x = mt[index++];
            x ^= x >> 11;
            x ^= (x << 7) & 0x9d2c5680u;
            x ^= (x << 15) & 0xefc60000u;
            x ^= x >> 18;
            return x;
        }

        void InitGenrand(uint s)
        {
            mt[0] = s;
            for (int i = 1; i < N; i++)
                mt[i] = 1812433253u * (mt[i - 1] ^ (mt[i - 1] >> 30)) + (uint)i;
        }

        void InitByArray(uint[] key)
        {
            InitGenrand(19650218u);
            int i = 1, j = 0;
            for (int k = System.Math.Max(N, key.Length); k > 0; k--)
            {
                mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1664525u)) + key[j] + (uint)j;
                i++;
                j++;
                if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
                if (j >= key.Length) j = 0;
            }
            for (int k = N - 1; k > 0; k--)
            {
                mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1566083941u)) - (uint)i;
                i++;
                if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
            }
            mt[0] = 0x80000000u;
        }
    }
}
