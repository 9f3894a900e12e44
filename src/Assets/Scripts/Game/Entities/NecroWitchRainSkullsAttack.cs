/*
 * Rains skull bullets from just above the screen, one row every m_delay seconds. Each row reads
 * the next three entries of a randomly chosen pattern, and a non-zero entry spawns a skull in
 * column x -1.5, 0 or 1.5. One wave is one pass through a pattern. After the last wave, the timer
 * waits m_waveLength more before raining turns false. In the scholar variant, each row's skulls
 * also set up eye slices, with slicing enabled on every third row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NecroWitchRainSkullsAttack : Entity {
	
	public const float SKULL_SIZE = 2f;
	public const float MAX_X_OFFSET = 1.5f;
	public const int SKULL_COLUMNS = 3;

	public bool isScholarAttack;
	public Bullet m_projectilePrefab;

	public float offsetY = 2f;

	private bool m_raining;
	private int m_currentWave;
	private int m_waves;
	private float m_speed;
	private float m_delay;
	private float m_timer;
	private int m_currentWaveCount;
	private float m_waveLength;
	private int freeOfSlicerCount;

	private List<RainSkullPattern> m_skullPatterns;
	private RainSkullPattern m_currentPattern;
	private List<Bullet> m_projectiles;
	private List<BookwormSkullEyeSlice> m_eyeSlices;


	public bool raining {
		get { return m_raining; }
		set { m_raining = value; }
	}

	public override void initialize() {
		base.initialize ();
		m_projectiles = new List<Bullet> ();
		m_skullPatterns = new List<RainSkullPattern>();
		createPatterns();
	}

	public void startRaining(int p_waves, float p_speed) {
		m_raining = true;
		m_waves = p_waves;
		m_speed = p_speed;
		// With speed 4, offsetY 2 and a screen height of 10, waveLength is (10 + 2) / 4 = 3 s, the
		// time to cross the screen. Rows are 2 / 4 = 0.5 s apart, which keeps them offsetY units
		// apart.
		m_waveLength = (1f/m_speed) * (m_viewController.screenHeight + SKULL_SIZE);
		m_delay = (1f / m_speed) * offsetY;
		m_currentWave = 0;
		m_currentWaveCount = 0;
		// A zero timer makes the first row spawn on the next update.
		m_timer = 0f;
		freeOfSlicerCount = 0;
	}

	public override void update(float p_deltaTime) {
		if (!m_raining)
			return;
		m_timer -= p_deltaTime;
		if (m_timer <= 0f) {

			if (m_currentWave >= m_waves) {
				m_raining = false;
				return;
			}

			m_timer = m_delay;
			if (m_currentWaveCount == 0)
				m_currentPattern = m_skullPatterns[UnityEngine.Random.Range(0, m_skullPatterns.Count)];
			
			if (isScholarAttack)
				m_eyeSlices = new List<BookwormSkullEyeSlice>();

			int xIndex = -1;
			// Entries past the pattern's end are skipped, so a pattern whose length is not a
			// multiple of three ends with a partial row.
			for (int i=m_currentWaveCount; i<m_currentWaveCount+3; i++) {
				xIndex++;
				if (i >= m_currentPattern.pattern.Length || m_currentPattern.pattern[i] == 0)
					continue;
				float yOffset = m_viewController.screenHeight * 0.5f + SKULL_SIZE;
				float xOffset = MAX_X_OFFSET * (xIndex - 1);
				
				Bullet projectile = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_projectilePrefab.name, false, true);
				projectile.position = new Vector2(xOffset, yOffset);
				projectile.shootDefault(m_speed, Vector2.down, false, false);

				if (isScholarAttack) {
					var eyeSlice = projectile.GetComponent<BookwormSkullEyeSlice>();
					m_eyeSlices.Add(eyeSlice);
				}

				m_projectiles.Add(projectile);
			}

			if (isScholarAttack) {
				// The counter goes 0 and 1 over two rows without a slicer. The third row sees 2 >
				// 1, enables slicing and resets the counter.
				var addSlicer = freeOfSlicerCount > 1;
				if (addSlicer)
					freeOfSlicerCount = 0;
				else
					freeOfSlicerCount++;
				
				for(var i=0; i<m_eyeSlices.Count; i++) {
					m_eyeSlices[i].initialize();
					m_eyeSlices[i].slicingEnabled = addSlicer;
					m_eyeSlices[i].setupSlicer();
				}

				// This is a separate pass, so every slice in the row is already set up before any
				// slice checks the others.
				for(var i=0; i<m_eyeSlices.Count; i++) {
					m_eyeSlices[i].checkForOtherSlicers();
				}
			}

			m_currentWaveCount += SKULL_COLUMNS;
			// A new pattern is picked only when m_currentWaveCount is back at 0, at the start of
			// each wave.
			if (m_currentWaveCount >= m_currentPattern.pattern.Length) {
				m_currentWave ++;
				m_currentWaveCount = 0;
				if (m_currentWave >= m_waves)
					m_timer = m_waveLength;
			}
		}
	}

	private bool canSpawnBullet(int formationValue) {
		if (formationValue == -1)
			return false;
		if (formationValue == 0 && m_currentWaveCount != 0)
			return false;
		if (formationValue == 1 && m_currentWaveCount != 2)
			return false;
		if (formationValue == 2 && m_currentWaveCount == 2)
			return false;
		return true;
	}

	public void OnPause() {
		for (int i=0; i<m_projectiles.Count; i++)
			m_projectiles [i].animator.paused = true;
	}

	public void OnUnPause() {
		for (int i=0; i<m_projectiles.Count; i++)
			m_projectiles [i].animator.paused = false;
	}

	private void createPatterns() {
		RainSkullPattern pattern;

		pattern = new RainSkullPattern();
		pattern.pattern = new int[] {
			0,0,1,1,0,0, 0,0,1,0,1,0, 0,0,1,1,0,1,
			1,0,1,0,0,1, 0,1,0,0,0,1, 1,0,0,0,0,1,
			0,1,0,0,0,0
		};
		m_skullPatterns.Add(pattern);

		pattern = new RainSkullPattern();
		pattern.pattern = new int[] {
			0,0,1,0,1,0, 0,0,0,1,0,1, 0,0,0,0,1,1,
			0,0,0,1,0,1, 1,0,1,0,0,1, 0,1,0,0,0,1,
			1,0,1,0,0,1
		};
		m_skullPatterns.Add(pattern);

		pattern = new RainSkullPattern();
		pattern.pattern = new int[] {
			1,0,1,1,0,0, 0,1,0,1,1,0, 0,0,0,1,0,1,
			0,0,0,1,1,0, 1,0,0,0,0,1, 0,1,0,0,0,0,
			1,0,1,0,0,1
		};
		m_skullPatterns.Add(pattern);

		pattern = new RainSkullPattern();
		pattern.pattern = new int[] {
			1,0,0,0,1,0, 0,0,0,1,0,1, 0,0,0,0,1,0,
			0,0,1,1,0,0, 0,1,0,0,0,0, 0,0,1,0,1,0,
			0,0,0,1,0,1
		};
		m_skullPatterns.Add(pattern);

	}
}
