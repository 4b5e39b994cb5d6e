/*
 * Holds the emitter list and forwards Initialize and Update to each emitter in list order.
 * Initialize has to run first, because emitters start with empty queues.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class ParticleEngine
	{
		public List<Emitter> Emitters = new List<Emitter>();

		public void Initialize()
		{
			foreach (Emitter emitter in Emitters)
				emitter.Initialize();
		}

		public void Update(double time)
		{
			foreach (Emitter emitter in Emitters)
				emitter.Update(time);
		}
	}
}
