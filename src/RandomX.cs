/// <summary>
/// Linear congruential generator that relies on 32-bit wraparound. nextDouble clears the sign bit
/// and divides by 2^31, giving values in [0, 1). nextInt(nMax) scales that result and clamps it
/// below nMax.
/// </summary>
public class RandomX {
	private int m_n;

	public RandomX() {
		m_n = 0;
	}

	public RandomX(int nSeed) {
		m_n = nSeed;
	}

	public int getSeed() {
		return m_n;
	}

	public void setSeed(int knSeed) {
		m_n = knSeed;
	}

	public int nextInt() {
		return m_n = m_n * 1103515245 + 12345;
	}

	public int nextInt(int nMax) {
		int n =  (int)(nextDouble() * nMax);
		return n == nMax ? nMax - 1 : n;
	}

	public double nextDouble() {
		return abs(nextInt()) / maxx();
	}

	private static double maxx() {
		return 2147483648.0;
	}

	private int abs(int n) {
		return n & 0x7fffffff;
	}
}
