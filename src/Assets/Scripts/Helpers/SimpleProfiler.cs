/*
 * Times nested, named code sections within each frame and logs averaged results; calls to the
 * Conditional methods are compiled out unless TWH_PROFILE is defined. BeginFrame restarts a shared
 * stopwatch, and each BeginSection/EndSection pair pushes and pops a node on a stack whose bottom
 * is a "<Root>" section, so a name under the same parent reuses one node across frames. Every
 * eleventh EndFrame turns the totals into per-frame averages and logs an indented tree and a flat
 * list merged by name. Sections must end in reverse order within the frame that began them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

using Debug = UnityEngine.Debug;

public static class SimpleProfiler
{
	private static int m_frameCount;

	private static readonly Stopwatch m_stopwatch = new Stopwatch();
	private static readonly Stack<Section> m_sections = new Stack<Section>();

	[Conditional("TWH_PROFILE")]
	public static void BeginSection(string sectionName)
	{
		// The root is created on first use, and balanced calls never pop it, so it stays at the
		// bottom of the stack.
		if (m_sections.Count == 0)
		{
			m_sections.Push(new Section("<Root>"));
		}

		Section currentSection = m_sections.Peek();
		Section childSection = currentSection.GetChild(sectionName);
		if (childSection == null)
		{
			childSection = new Section(sectionName);
			currentSection.Children.Add(childSection);
		}

		childSection.StartTicks = m_stopwatch.ElapsedTicks;
		childSection.CallCount++;

		m_sections.Push(childSection);
	}

	[Conditional("TWH_PROFILE")]
	public static void EndSection()
	{
		Section childSection = m_sections.Pop();

		long deltaTicks = m_stopwatch.ElapsedTicks - childSection.StartTicks;
		// Ticks become seconds through Stopwatch.Frequency; for example, 30,000 ticks at a
		// frequency of 10,000,000 give 0.003 s.
		float deltaTimeInSeconds = (float)deltaTicks / (float)Stopwatch.Frequency;
		childSection.TotalTime += deltaTimeInSeconds;
	}

	[Conditional("TWH_PROFILE")]
	public static void BeginFrame()
	{
		m_stopwatch.Reset();
		m_stopwatch.Start();
	}

	[Conditional("TWH_PROFILE")]
	public static void EndFrame()
	{
		m_stopwatch.Stop();

		m_frameCount++;
		// The counter reaches 11 before reporting, so the averages cover eleven frames.
		if (m_frameCount > 10)
		{
			CalculateAveragesAndClear(m_sections.Peek());
			Debug.Log(GetHierarchyStatistics());
			Debug.Log(GetSectionStatistics());

			m_frameCount = 0;
		}
	}

	/// <summary>
	/// Walks the tree depth first. Each node's self time is its total minus its children's totals,
	/// which are read before the recursive call clears them. Call averages use integer division, so
	/// 25 calls over 11 frames average 2.
	/// </summary>
	private static void CalculateAveragesAndClear(Section section)
	{
		section.AverageTotalTime = section.TotalTime / m_frameCount;
		section.AverageCallCount = section.CallCount / m_frameCount;
		section.AverageSelfTime = section.TotalTime;
		section.TotalTime = 0.0f;
		section.CallCount = 0;

		for (int sectionIndex = 0; sectionIndex < section.Children.Count; )
		{
			Section child = section.Children[sectionIndex];
			section.AverageSelfTime -= child.TotalTime;
			// A child that was not entered during this window is dropped. The index does not
			// advance because the removal shifts the next child into the same slot.
			if (child.CallCount == 0)
			{
				section.Children.Remove(child);
				continue;
			}
			CalculateAveragesAndClear(child);
			++sectionIndex;
		}

		// Clamped at zero before averaging, so self time never prints as negative.
		section.AverageSelfTime = Mathf.Max(0.0f, section.AverageSelfTime);
		section.AverageSelfTime /= m_frameCount;
	}

	/// <summary>
	/// Peek throws if no section was ever begun, because the stack is then empty.
	/// </summary>
	public static string GetHierarchyStatistics()
	{
		StringBuilder builder = new StringBuilder();
		PrintSection(m_sections.Peek(), 0, builder);
		return builder.ToString();
	}

	public static string GetSectionStatistics()
	{
		Dictionary<string, SectionStatistics> statisticsBySectionName = new Dictionary<string, SectionStatistics>();
		GetSectionStatistics(m_sections.Peek(), statisticsBySectionName);

		// copy to list and sort by total time per section
		List<SectionStatistics> statisticsList = new List<SectionStatistics>(statisticsBySectionName.Values);
		statisticsList.Sort(SectionTotalTimeComparer);

		StringBuilder builder = new StringBuilder();
		foreach (SectionStatistics statistics in statisticsList)
		{
			const string format = "{0} : {1:F2} ms, {2} call{3}\n";
			builder.AppendFormat(format, statistics.Name, 1000.0f * statistics.TotalTime,
				statistics.CallCount, statistics.CallCount == 1 ? string.Empty : "s");
		}
		return builder.ToString();
	}

	/// <summary>
	/// Sorts in descending order, so the larger total time comes first.
	/// </summary>
	private static int SectionTotalTimeComparer(SectionStatistics left, SectionStatistics right)
	{
		if (left.TotalTime < right.TotalTime)
		{
			return 1;
		}
		return left.TotalTime > right.TotalTime ? -1 : 0;
	}

	private static void PrintSection(Section section, int level, StringBuilder builder)
	{
		// Level 0 is the root and is not printed; its children start flush left, and each deeper
		// level adds four spaces.
		if (level > 0)
		{
			for (int index = 1; index < level; ++index)
			{
				builder.Append("    ");
			}

			const string format = "{0} : total {1:F2} ms,";
			builder.AppendFormat(format, section.Name, 1000.0f * section.AverageTotalTime);
			if (section.Children.Count > 0)
			{
				builder.AppendFormat(" self {0:F2} ms, ", 1000.0f * section.AverageSelfTime);
			}
			builder.AppendFormat("{0} call{1}\n", section.AverageCallCount, section.AverageCallCount == 1 ? string.Empty : "s");
		}

		foreach (Section child in section.Children)
		{
			PrintSection(child, level + 1, builder);
		}
	}

	/// <summary>
	/// Sections with the same name anywhere in the tree merge into one entry by summing their
	/// per-frame averages; the root adds an entry named "&lt;Root&gt;".
	/// </summary>
	private static void GetSectionStatistics(Section section, Dictionary<string, SectionStatistics> sectionTimes)
	{
		if (!sectionTimes.ContainsKey(section.Name))
		{
			sectionTimes.Add(section.Name, new SectionStatistics());
			sectionTimes[section.Name].Name = section.Name;
		}
		SectionStatistics statistics = sectionTimes[section.Name];
		statistics.TotalTime += section.AverageTotalTime;
		statistics.CallCount += section.AverageCallCount;

		foreach (Section child in section.Children)
		{
			GetSectionStatistics(child, sectionTimes);
		}
	}

	private class Section
	{
		public readonly string Name;
		public long StartTicks;
		public int CallCount;

		public float TotalTime;
		public float AverageTotalTime;
		public float AverageSelfTime;
		public int AverageCallCount;

		public readonly List<Section> Children = new List<Section>();

		public Section(string name)
		{
			Name = name;
		}

		public Section GetChild(string name)
		{
			foreach (Section child in Children)
			{
				if (child.Name == name)
				{
					return child;
				}
			}

			return null;
		}
	}

	private class SectionStatistics
	{
		public string Name;
		public float TotalTime;
		public int CallCount;
	}
}
