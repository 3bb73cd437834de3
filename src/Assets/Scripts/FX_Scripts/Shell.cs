namespace CockFighter.Anim.BirdAnimations.JaderBirdControllers
{
	// One effect of a bird (a gun and its shells, dodge dust, stun stars, hit texts ...).
	// Moover stops the gun that fired it when its shell lands; ParticlesTransform arms,
	// and stops the timers of, all the effects of its bird.
	public interface Shell
	{
		bool disActivate { get; set; }

		void Stop(string side, int num = 0, bool disa = false);

		void StopTimers();
	}
}
