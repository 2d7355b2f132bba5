/*
 * Serializable difficulty modifiers; COUNT comes last, so its value equals the number of entries
 * above it.
 */
using System;

[Serializable]
public enum DifficultyModType
{
	Leadshot,
	LessHealth,
	MoreCooldowns,
	MoreAce,
	SlowerHealth,
	FullThrottle,
	COUNT,
}
