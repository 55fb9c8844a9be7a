namespace Spine {
	/// <summary>
	/// Each timeline kind is driven only through Apply, so a new kind needs just this method.
	/// </summary>
	public interface Timeline {
		/** Sets the values for the specified time.
		 * @param skeleton The skeleton the timeline is being applied to.
		 * @param lastTime The last time this timeline was applied.
		 * @param time The time this timeline was applied.
		 * @param events Any events fired between lastTime and time will be added to this list.
		 * @param alpha A percentage (0-1) that controls how much this timeline's effect is applied. */
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}
}
