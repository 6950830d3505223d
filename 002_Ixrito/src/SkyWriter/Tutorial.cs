namespace SkyWriter
{
	/// <summary>
	/// Tutorial progress over the saved step: Step is the next step to complete (0..7), and
	/// completing a step also completes the ones before it.
	/// </summary>
	public class Tutorial
	{
		private const int LAST_STEP = 7;
		private TutorialSyncData _data;

		public int Step
		{
			get
			{
				return _data.Step;
			}
		}

		public void Initialize (TutorialSyncData data)
		{
			_data = data;
		}

		public bool IsCompleted ()
		{
			return _data.Step > LAST_STEP;
		}

		public void CompleteStep (int step)
		{
			if (step >= _data.Step)
			{
				_data.Step = step + 1;
			}
		}
	}
}
