/*
 * Spawns pooled music notes at random spots around the spawner. It scales their rate, batch size,
 * on-screen cap, refill delay and spawn box by how far the timeline has moved past a start point.
 * Setup must run before the first note appears, since spawning reads the timeline controller and
 * the note container. The first Update schedules one note after a fixed delay, and Update then
 * runs timed waves, optionally only after a first collection. Each note's collect event feeds
 * HandleNoteCollect, which keeps the active count and refills an empty screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Levels.Shared.Discovery
{
    public class MusicSpawner : AbstractMonoBehaviour
    {
        private const float FIRST_SPAWN_TIME = 1f;
        
        public event Action OnNoteCollected;
        
        // Refs
        [SerializeField] private MusicNote _notePrefab;
        
        // Properties
        [Tooltip("Notes spawned per second")]
        [SerializeField] private RangedFloat _spawnFrequency = new RangedFloat(1, 2, Easing.Type.Linear);
        [Tooltip("Number of notes that spawn at once")]
        [SerializeField] private RangedFloat _spawnCount = new RangedFloat(1, 3, Easing.Type.Linear);
        [Tooltip("Max number of notes on screen at any time")]
        [SerializeField] private RangedFloat _maxNotes = new RangedFloat(1, 8, Easing.Type.Linear);
        [Tooltip("Time between popping a note and spawning a new one if there are none; max time that no notes can be on screen")]
        [SerializeField] private RangedFloat _spawnDelay = new RangedFloat(1, 0, Easing.Type.Linear);
        [Tooltip("Only spawn subsequent notes after the first one has been tapped")]
        [SerializeField] private bool _waitForFirstTap = true;
        [SerializeField] private float _distance = 1f;
        
        [Header("Spawn bounds")]
        [SerializeField] private Vector3 _boundsSizeStart;
        [SerializeField] private Vector3 _boundsCenterStart;
        [SerializeField] private Vector3 _boundsSizeEnd;
        [SerializeField] private Vector3 _boundsCenterEnd;

        private float _spawnFrequencyCurrent => _spawnFrequency.Evaluate(_timelinePosition);
        /// <summary>
        /// Floored, so a cap that evaluates to 7.9 allows seven notes.
        /// </summary>
        private int _maxNotesCurrent => Mathf.FloorToInt(_maxNotes.Evaluate(_timelinePosition));
        private float _spawnCountCurrent => _spawnCount.Evaluate(_timelinePosition);
        private float _spawnDelayCurrent => _spawnDelay.Evaluate(_timelinePosition);
        private Vector3 _boundsSize => Vector3.Lerp(_boundsSizeStart, _boundsSizeEnd, _timelinePosition);
        private Vector3 _boundsCenter => Vector3.Lerp(_boundsCenterStart, _boundsCenterEnd, _timelinePosition);
        /// <summary>
        /// Clamped to 0..1. With a start of 0.4 and progress of 0.7 the position is 0.3 / 0.6 =
        /// 0.5, and any progress below 0.4 gives 0.
        /// </summary>
        private float _timelinePosition => Mathf.InverseLerp(_progressStartPosition, 1f, _timelineController.Progress);
        
        /// <summary>
        /// The first spawner to wake claims it, and only that one clears it on destroy.
        /// </summary>
        public static MusicSpawner Instance { get; private set; }
        
        private float _lastSpawnTime;
        /// <summary>
        /// Raised in SpawnNote and lowered on each collection, then compared with the current cap
        /// before each spawn.
        /// </summary>
        private int _activeNoteCount;
        private Transform _noteParent;
        private bool _isStarted;
        /// <summary>
        /// True only once the delayed first note has spawned, so Update spawns nothing before then.
        /// </summary>
        private bool _isSpawning;
        private Puzzles.Timeline.AbstractTimelinePuzzleController _timelineController;
        private float _progressStartPosition;

        /// <summary>
        /// Holds every distinct pooled instance ever spawned, including ones back in the pool, and
        /// each gets the collect handler once.
        /// </summary>
        private List<MusicNote> _allNotes;

        private bool _hasCollected;
        
        protected override void Awake()
        {
            base.Awake();

            _notePrefab.gameObject.SetActive(false);

            _allNotes = new List<MusicNote>();
            // The pool is pre-sized to the floored end of the cap range, e.g. 8 with the defaults.
            ObjectPool.CreatePool(_notePrefab, Mathf.FloorToInt(_maxNotes.end));

            if (Instance == null)
            {
                Instance = this;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (Instance == this)
            {
                Instance = null;
            }
        }

        protected override void Update()
        {
            base.Update();
            
            if (!_isStarted)
            {
                StartSpawning();
            }

            if (!_isSpawning)
            {
                return;
            }

            if (_waitForFirstTap && !_hasCollected)
            {
                return;
            }
            
            // Stops timed waves when the frequency is not positive, before it is used as a divisor
            // below.
            float spawnFrequency = _spawnFrequencyCurrent;
            if (spawnFrequency <= 0)
            {
                return;
            }
            
            // A count such as 0.6 passes this check but floors to zero, so that wave spawns
            // nothing yet still resets the timer.
            float numberToSpawn = _spawnCountCurrent;
            if (numberToSpawn <= 0)
            {
                return;
            }
            
            // E.g. 2 notes per second gives a wave every 0.5 s.
            float secondsToWait = 1 / spawnFrequency;
            if (Time.time > _lastSpawnTime + secondsToWait)
            {
                _lastSpawnTime = Time.time;
                StartCoroutine(coroutine_SpawnNotes(Mathf.FloorToInt(numberToSpawn)));
            }
        }

        public void Setup(Puzzles.Timeline.AbstractTimelinePuzzleController timelineController, float progressStartPosition, Transform noteParent)
        {
            _timelineController = timelineController;
            _progressStartPosition = progressStartPosition;
            
            // Each call makes a new container, parented under noteParent while keeping its world
            // position.
            _noteParent = new GameObject("[NOTES]").transform;
            _noteParent.SetParent(noteParent, true);
        }

        private void HandleNoteCollect(MusicNote note)
        {
            // Pairs with the increment in SpawnNote, so reaching zero means no note is left on
            // screen.
            _activeNoteCount--;
            _hasCollected = true;

            // Don't start base-level spawning until some delay after popping final note
            if (_activeNoteCount == 0)
            {
                // The delay is read now, at collection time, and the refill is a single note
                // whatever the spawn count.
                TimeDelayedCallback(_spawnDelayCurrent, () =>
                {
                    StartCoroutine(coroutine_SpawnNotes(1));
                });
            }

            // Notify observers
            OnNoteCollected?.Invoke();
        }

        private void SpawnNote()
        {
            // Picks a uniform offset inside a box of the current size around the spawner: a size
            // of (4, 2, 0) gives x in -2..2, y in -1..1 and z of 0.
            Vector3 center = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f) * _boundsSize.x,
                UnityEngine.Random.Range(-0.5f, 0.5f) * _boundsSize.y,
                UnityEngine.Random.Range(-0.5f, 0.5f) * _boundsSize.z);

            MusicNote note = ObjectPool.Spawn(_notePrefab, _noteParent, (transform.position + center));
            // Pooled instances come back, so subscribing only the first time stops one collection
            // from lowering the count twice.
            if (!_allNotes.Contains(note))
            {
                _allNotes.Add(note);
                note.OnCollect += HandleNoteCollect;
            }
            note.Setup(transform, transform.position + _boundsCenter, center, _allNotes, _boundsSize, _distance);

            _activeNoteCount++;
        }

        public void CheckCollisionWithNotes(Bounds collisionBounds)
        {
            foreach (var note in _allNotes)
            {
                if (note.HasCollidedWith(collisionBounds))
                {
                    note.Collect();
                }
            }
        }

        private void StartSpawning()
        {
            _isStarted = true;
            
            TimeDelayedCallback(FIRST_SPAWN_TIME, (() =>
            {
                SpawnNote();
                _isSpawning = true;
                // Starting the timer here makes the first timed wave wait a full interval after
                // the first note.
                _lastSpawnTime = Time.time;
            }));
        }

        private IEnumerator coroutine_SpawnNotes(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // The cap is checked per note, so collections during the 0.3 s gaps free room
                // mid-wave.
                if (_activeNoteCount < _maxNotesCurrent)
                {
                    SpawnNote();
                }

                yield return new WaitForSeconds(0.3f);
            }
        }

        public void HideAllNotes()
        {
            List<MusicNote> spawnedNotes = new List<MusicNote>();
            ObjectPool.GetSpawned(_notePrefab, spawnedNotes, false);

            foreach (MusicNote music in spawnedNotes)
            {
                music.Hide();
            }
        }
    }
}
