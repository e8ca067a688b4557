/*
 * Applies a timeline to a skeleton between two times, collecting events and weighting by alpha.
 */
namespace Spine {
	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}
}
