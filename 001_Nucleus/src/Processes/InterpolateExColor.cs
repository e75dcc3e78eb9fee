/*
 * A process that moves an animatable color from From to To over Duration milliseconds using the
 * square of the elapsed fraction, ending itself once the color equals To.
 */
using Microsoft.Xna.Framework;
using PelraFen.Processes;

namespace Nucleus.Processes
{
	public class InterpolateExColor : ProcessBase<InterpolateExColor>
	{
		public AnimatableValue<Color> Value { get; set; }
		public Color From { get; set; }
		public Color To { get; set; }
		public int Duration { get; set; }

		public static InterpolateExColor Create(AnimatableValue<Color> color, Color from, Color to, int duration)
		{
			var process = New();
			process.Value = color;
			process.From = from;
			process.To = to;
			process.Duration = duration;
			return process;
		}

		public override void Update(int time)
		{
			// Squaring makes the change slow at first: at 500 of 1000 ms the color is a quarter of
			// the way to To.
			Value.SetValue(Color.Lerp(From, To, (float) System.Math.Pow((time - StartTime)/(float) Duration, 2.0)));

			// Requires the color to match To exactly before the process ends.
			if (Value.Value == To)
			{
				Alive = false;
			}
		}
	}
}
