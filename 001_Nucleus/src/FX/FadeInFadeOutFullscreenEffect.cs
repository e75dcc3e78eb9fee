/*
 * Runs a full-screen color sequence as soon as it is constructed: ScreenFadeColor goes from
 * transparent to white in one second, holds for two, returns to transparent in one second, then
 * the callback runs. ShortCircuit cancels whichever stage is alive and fades from the current
 * color to transparent in 100 ms before calling the same callback.
 */
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.FX
{
	public class FadeInFadeOutFullscreenEffect
	{
		private readonly System.Action _callback;
		private readonly InterpolateExColor _fadeOutColorProcess;
		private readonly InterpolateExColor _fadeInColorProcess;
		private readonly Wait _waitProcess;

		public FadeInFadeOutFullscreenEffect(System.Action callback)
		{
			_callback = callback;
			// Starts as black until the first interpolation update overwrites it.
			ScreenFadeColor = new AnimatableValue<Color>(Color.Black);

			// fade in
			_fadeInColorProcess = InterpolateExColor.Create(ScreenFadeColor, Color.Transparent, Color.White, 1000);

			// fade out
			_fadeOutColorProcess = InterpolateExColor.Create(ScreenFadeColor, Color.White, Color.Transparent, 1000);

			// hold the screen
			_waitProcess = Wait.Create(2000);

			// The whole chain is linked before attaching, and only its first process is attached.
			_fadeInColorProcess.Then(_waitProcess).Then(_fadeOutColorProcess).Then(CallBack.Create(callback));
			ProcessManager.Attach(_fadeInColorProcess);
		}

		public AnimatableValue<Color> ScreenFadeColor { get; private set; }

		public void ShortCircuit()
		{
			// Determine which is the active color interpolator.
			if (_fadeInColorProcess.Alive)
			{
				_fadeInColorProcess.Cancel();
			}
			else if (_waitProcess.Alive)
			{
				_waitProcess.Cancel();
			}
			else if (_fadeOutColorProcess.Alive)
			{
				_fadeOutColorProcess.Cancel();
			}

			// Starts from the current value so the shortened fade does not jump.
			var colorInterpolateExProcess = InterpolateExColor.Create(ScreenFadeColor, ScreenFadeColor.Value, Color.Transparent, 100);
			colorInterpolateExProcess.Then(CallBack.Create(_callback));
			ProcessManager.Attach(colorInterpolateExProcess);
		}
	}
}
