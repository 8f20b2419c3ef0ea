/*
 * Checks the small math helpers: the single-word and multi-word bit arrays, 2D angles, rounding up
 * to a long, and grid-point adjacency.
 */
using System;
using UnityEngine;
using Xunit;

public class MathTests
{
	[Fact]
	public void LongBitArrayReachesTheTopBitAndChecksItsRange()
	{
		var bits = new LongBitArray();
		bits[63] = true;
		bits[0] = true;
		Assert.True(bits[63]);
		// The sign bit gives long.MinValue and bit 0 adds one, so IntValue is long.MinValue + 1.
		Assert.Equal(long.MinValue + 1, bits.IntValue);
		bits[0] = false;
		Assert.False(bits[0]);
		Assert.Throws<IndexOutOfRangeException>(() => bits[64] = true);
	}

	[Fact]
	public void PGBitArraySpansWordsAndRoundsItsSizeUp()
	{
		var bits = new PGBitArray(65);
		Assert.Equal(65, bits.Count);
		// 65 bits need two 64-bit words; bit 64 is bit 0 of the second word, which therefore reads
		// 1.
		Assert.Equal(2, bits.LongValues.Length);
		bits[64] = true;
		Assert.True(bits[64]);
		Assert.Equal(1L, bits.LongValues[1]);
		Assert.Throws<IndexOutOfRangeException>(() => bits[65]);
		bits.Inverse();
		Assert.False(bits[64]);
		Assert.True(bits[3]);
	}

	[Fact]
	public void PGMathAnglesCoverTheFullCircle()
	{
		// Angles run counterclockwise from 0 to 2π, so straight down is 3π/2 rather than -π/2.
		Assert.Equal(Math.PI / 2, PGMath.VectorAngle2D(new Vector3(0, 1)), 4);
		Assert.Equal(Math.PI * 3 / 2, PGMath.VectorAngle2D(new Vector3(0, -1)), 4);
		Assert.Equal(Math.PI, PGMath.VectorAngle2D(new Vector3(-1, 0)), 4);
		Assert.Equal(Math.PI * 5 / 4, PGMath.VectorAngle2D(new Vector3(-1, -1)), 4);
		// 7π/4 matches the direction (1, -1) from the first point to the second.
		Assert.Equal(Math.PI * 7 / 4, PGMath.Angle2D(new Vector3(1, 1), new Vector3(2, 0)), 4);
		Assert.Equal(3L, PGMath.CeilToLong(2.01));
		Assert.Equal(5L, PGMath.Max(5, -2));
	}

	[Fact]
	public void PointNeighboursDifferByOneOnEitherAxis()
	{
		// (1, 5) counts as a neighbour of (0, 0) while (2, 0) does not.
		Assert.True(new Point(0, 0).IsNeighbor(new Point(1, 5)));
		Assert.True(new Point(0, 0).IsNeighbor(new Point(1, 1)));
		Assert.False(new Point(0, 0).IsNeighbor(new Point(2, 0)));
	}
}
