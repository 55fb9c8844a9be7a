/*
 * Runs a bar minigame in which a lit indicator sweeps along a row of cells and the player taps to
 * stop it, scoring the power of the cell it stops on. Start builds the cells from a template and
 * resets state. Update first waits Delay, then for 1.5 s fills the background and reveals each
 * cell once the fill passes its trigger, then moves the indicator, then after a click counts
 * DoneTime before FireDone. Click commits the lit cell and shows perfect, early or late feedback.
 * In the tutorial the sweep stops on the target cell until the player taps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimingBar : Minigame {

	public GameObject TutorialPrompt;

	public Image Background;
	public GameObject CellTemplate;
	public float CellOffset = 17.0f;
	public int TicksAtMax = 4;
	public int MaxPosition = 22;
	public int MaxCells = 8;
	public GameObject MaxCell;
	public int CellCount = 25;

	private const float SLIDE_TIME = 1.0f;
	private const float INTRO_TIME = 1.0f;
	private const float CELL_DELAY = 0.05f;
	private const float CELL_ANIMATION_TIME = 0.5f;
	private const float DECAY_TIME = 0.25f;
	private const float DECAY_START = 0.5f;

	public GameObject PerfectFeedback;
	public GameObject EarlyFeedback;
	public GameObject LateFeedback;

	public float GameTime = 1.5f;
	public float Speed = 2.0f;
	public float DoneTime = 0.75f;
	public float Delay;

	private bool clicked = false;
	private float time = 0;
	private float wait = 0;
	private bool done = false;
	private float doneCounter = 0;
	private float introTimer = 0;

	private float score = 0;

	private int lastIndex = 0;

	private List<Cell> cells = new List<Cell>();

	private bool waitingForTap;

	protected override bool IsInTutorial()
	{
		if (base.IsInTutorial())
		{
			return true;
		}

		return !NetworkConnectionManager.Instance.IsMultiplayer() && !PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.BarMinigame);
	}

	// Use this for initialization
	void Start () {
		TutorialPrompt.SetActive(false);
		waitingForTap = false;
		InitializeCells();
		Reset();
	}

	void InitializeCells()
	{
		// MaxCells slots are counted as a gap for the wide target cell, so position / totalCells
		// keeps every reveal trigger inside 0 to 1.
		float totalCells = (CellCount + MaxCells);
		for (int i = 0; i < CellCount; i++)
		{
			int position = i;
			// Cells from MaxPosition onward shift right by MaxCells slots to leave room for
			// MaxCell; with defaults, i = 22 lands at position 30.
			if (i >= MaxPosition)
			{
				position += MaxCells;
			}
			if (i == MaxPosition)
			{
				// MaxCell is added to the list just before regular cell MaxPosition, so list index
				// MaxPosition holds the target (power 1, distance 0) and the list has CellCount +
				// 1 entries.
				cells.Add(new Cell(MaxCell, 1.0f, position / totalCells, 0));
			}

			int distance = i - MaxPosition;
			// The two cells just before the target score 0.75 and all other regular cells score
			// 0.5.
			float power = 0.5f;
			switch (distance) {
			case -2:
				power = 0.75f;
				break;
			case -1:
				power = 0.75f;
				break;
			}

			GameObject newCell = GameObject.Instantiate(CellTemplate) as GameObject;
			newCell.transform.SetParent(CellTemplate.transform.parent, false);

			float offset = position * CellOffset;
			RectTransform rect = newCell.GetComponent<RectTransform>();
			rect.localPosition = new Vector3(offset, 0.0f, 0.0f);

			// Distances at or after the target are shifted up by one so that 0 belongs only to
			// MaxCell; i = 22 is stored as 1 and i = 21 as −1.
			cells.Add(new Cell(newCell, power, position / totalCells, distance >= 0 ? (distance + 1) : distance));
		}

		CellTemplate.SetActive(false);
	}

	void Update()
	{
		foreach (Cell cell in cells)
		{
			cell.Update();
		}

		if (wait < Delay)
        {
            wait += Time.deltaTime;
            return;
        }

		// The intro lasts 1.5 s even though the fill reaches full after SLIDE_TIME, so clicks stay
		// blocked for an extra half second.
		if (introTimer < 1.5f)
		{
			introTimer += Time.deltaTime;
			Background.fillAmount = EasingFunctions.CubicEaseInOut(Mathf.Clamp01(introTimer / SLIDE_TIME));
			foreach (Cell cell in cells)
			{
				if (cell.Trigger <= Background.fillAmount)
				{
					cell.Show();
				}
			}
		}
		else if (!clicked)
		{
			// While the tutorial prompt waits for a tap, time is frozen and the indicator stays on
			// the target.
			if (!waitingForTap)
			{
				time += Time.deltaTime;
			}
			// Clearing every cell first means only the previously lit cell changes, and that
			// starts its fade.
			foreach (Cell cell in cells)
			{
				cell.SetIndicator(false);
			}

			if (time < GameTime)
			{
				// Speed above 1 makes the sweep start slowly and accelerate toward the end.
				float pos = Mathf.Pow(Mathf.Clamp01(time / GameTime), Speed);

				// The extra slots let the indicator rest on the target for TicksAtMax steps; with
				// 26 cells and TicksAtMax 4, totalCells is 29, raw positions 22 to 25 all map to
				// 22, and 28 maps to 25, the last index.
				int ticksAtMax = TicksAtMax - 1;
				int totalCells = cells.Count + ticksAtMax;
				int arrayPos = Mathf.FloorToInt(pos * totalCells);

				if (arrayPos > MaxPosition)
				{
					if (arrayPos < MaxPosition + ticksAtMax)
					{
						arrayPos = MaxPosition;
					}
					else
					{
						arrayPos -= ticksAtMax;
					}
				}


				// Cells skipped since the last frame are lit and cleared at once, so each one
				// leaves a fading trail.
				for (int i = lastIndex; i < arrayPos; i++)
				{
					cells[i].SetIndicator(true);
					cells[i].SetIndicator(false);
				}
				lastIndex = arrayPos;
				cells[arrayPos].SetIndicator(true);


				// The tutorial pause triggers only on MaxCell, the one cell with distance 0.
				if (IsInTutorial() && cells[arrayPos].Distance == 0 && !waitingForTap)
				{
					waitingForTap = true;
					TutorialPrompt.SetActive(true);
				}
			}
			else
			{
				// When GameTime runs out without a tap, the bar clicks by itself.
				Click();
			}
		}
		else if (clicked && !done)
		{
			doneCounter += Time.deltaTime;
			if (doneCounter >= DoneTime)
			{
				done = true;

				FireDone();
			}
		}
    }

	public void Click()
	{
		// Taps during the intro are ignored.
		if (introTimer < 1.5f)
		{
			return;
		}
		if (!clicked)
		{
			clicked = true;

			TutorialPrompt.SetActive(false);

			if (IsInTutorial())
			{
				PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.BarMinigame);
				PlayerSaveDataManager.Instance.SavePlayerData(false);
			}

			bool success = false;
			foreach (Cell cell in cells)
			{
				// Commit succeeds only for a cell still lit from the last Update, so at most one
				// cell is expected to match.
				if (cell.Commit())
				{
					success = true;
					score = cell.GetPower();

					if (cell.Distance == 0) {
						PerfectFeedback.SetActive(true);
					} else if (cell.Distance < 0) {
						EarlyFeedback.SetActive(true);
					} else {
						LateFeedback.SetActive(true);
					}
				}
			}

			if (!success)
			{
				LateFeedback.SetActive(true);
				// With no lit cell the result counts as late and scores 0.25.
				score = DECAY_TIME;
			}
        }
    }

    public override float GetScore()
    {
        return score;
    }

	public void Reset()
	{
		clicked = false;
		time = 0;
		wait = 0;
		score = 0;
		done = false;
		doneCounter = 0;
		introTimer = 0;
		Background.fillAmount = 0.0f;

		PerfectFeedback.SetActive(false);
		EarlyFeedback.SetActive(false);
		LateFeedback.SetActive(false);

		foreach (Cell cell in cells)
		{
			cell.Reset();
		}

		lastIndex = 0;
	}

	private class Cell
	{
		/// <summary>
		/// Each cell starts invisible with a random flicker seed, and the filler alpha shows its
		/// power.
		/// </summary>
		public Cell(GameObject gameObject, float power, float trigger, int distance)
		{
			gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;

			Trigger = trigger;
			flicker = gameObject.GetComponent<Flicker>();
			flicker.Seed = Random.value * 10000.0f;
			this.power = power;

			border = gameObject.transform.Find("Border").GetComponent<Image>();

			Transform fillerTransform = gameObject.transform.Find("Filler");
			if (fillerTransform != null)
			{
				filler = fillerTransform.GetComponent<Image>();
				filler.color = new Color(0.2588f, 0.7019f, 1, power);
			}

			hit = gameObject.transform.Find("Hit").gameObject;

			indicator = gameObject.transform.Find("Indicator").GetComponent<Image>();

			Distance = distance;

			Update();
		}

		public float Trigger { get; private set; }
		public int Distance { get; private set; }

		/// <summary>
		/// The reveal waits CELL_DELAY, then raises the flicker floor as a fourth power over
		/// CELL_ANIMATION_TIME; a cleared indicator fades from 0.5 alpha to 0 over DECAY_TIME.
		/// </summary>
		public void Update()
		{
			if (animating)
			{
				animateTimer += Time.deltaTime;
				if (animateTimer >= CELL_DELAY) {
					flicker.MinValue = Mathf.Pow(Mathf.Clamp01((animateTimer - CELL_DELAY) / CELL_ANIMATION_TIME), 4);
					flicker.MaxValue = 1.0f;
				}
				if (animateTimer >= (CELL_ANIMATION_TIME + CELL_DELAY))
				{
					animating = false;
				}
			}

			if (!toggled && toggleTimer > 0.0f)
			{
				toggleTimer -= Time.deltaTime;

				float colorAmount = Mathf.Clamp01(toggleTimer / DECAY_TIME);
				indicator.color = new Color(1, 1, 1, 0.5f * colorAmount);
			}
		}

		public void Show()
		{
			if (!animating)
			{
				animating = true;
			}
		}

		/// <summary>
		/// Clearing acts only on a lit cell, so clearing all cells each frame restarts the fade
		/// only where the light just left.
		/// </summary>
		public void SetIndicator(bool toggled)
		{
			if (toggled)
			{
				this.toggled = true;
				indicator.color = new Color(1, 1, 1, 1.0f);
			}
			else if (this.toggled)
			{
				this.toggled = false;
				indicator.color = new Color(1, 1, 1, 0.5f);
				toggleTimer = DECAY_TIME;
			}
		}

		public bool Commit()
		{
			if (toggled)
			{
				indicator.color = new Color(1, 1, 1, 0.0f);
				hit.SetActive(true);
				if (filler != null)
				{
					filler.gameObject.SetActive(false);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the cell to its hidden, uncommitted start state so the round can run again.
		/// </summary>
		public void Reset()
		{
			animating = false;
			animateTimer = 0.0f;
			flicker.MinValue = 0.0f;
			flicker.MaxValue = 0.0f;
			indicator.color = new Color(1, 1, 1, 0);
			toggled = false;
			toggleTimer = 0;
			hit.SetActive(false);
			if (filler != null)
			{
				filler.gameObject.SetActive(true);
			}
		}

		public float GetPower()
		{
			return power;
		}

		Flicker flicker;

		Image border;
		Image filler;
		Image indicator;
		GameObject hit;

		float power;
		bool animating;
		float animateTimer;
		bool toggled;
		float toggleTimer;
	}
}
