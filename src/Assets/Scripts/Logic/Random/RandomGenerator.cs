/*
 * Seeded wrapper around System.Random that draws one value ahead, so Peek shows the next number
 * without consuming it; the same seed repeats the same sequence.
 */
using System;

public class RandomGenerator
{
	private readonly Random m_randomGenerator;
	private readonly int m_seed;
	private float m_nextRandomNumber;

	public RandomGenerator(int seed)
	{
		m_seed = seed;
		m_randomGenerator = new Random(m_seed);
		m_nextRandomNumber = (float)m_randomGenerator.NextDouble();
		GeneratedNumberCount = 0;
	}

	public int GeneratedNumberCount { get; private set; }

	public float Peek()
	{
		return m_nextRandomNumber;
	}

	public float GetRandomNumber()
	{
		float result = m_nextRandomNumber;
		m_nextRandomNumber = (float)m_randomGenerator.NextDouble();
		// The value drawn ahead in the constructor is counted only once it is returned.
		GeneratedNumberCount++;
		return result;
	}
}
