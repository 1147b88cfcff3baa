/*
 * Pools note visuals in separate queues per kind: two soul kinds, a remain variant of each, and a
 * cat for each character. Start creates every queue's objects inactive under their parents. Rent
 * takes one from a queue, or makes a new one under the same parent when the queue is empty, then
 * activates it and resets its scale. Return deactivates and enqueues. Objects are never destroyed,
 * so instances made on demand stay in the pool once returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MomottoCrash
{
    public class NoteObjectPool : MonoBehaviour
    {
        [SerializeField] private Transform _soulAParent;
        [SerializeField] private Transform _soulBParent;
        [SerializeField] private Transform _catParent;

        [SerializeField] private Transform _soulARemainParent;
        [SerializeField] private Transform _soulBRemainParent;

        [SerializeField] private NoteObject _soulAPrefab;
        [SerializeField] private NoteObject _soulBPrefab;
        [SerializeField] private NoteObject _catPrefab_daia;
        [SerializeField] private NoteObject _catPrefab_seika;
        [SerializeField] private NoteObject _catPrefab_hikaru;

        /// <summary>
        /// Initial capacities match what Start creates: 20 of the first soul kind, 5 of each other
        /// soul queue, 3 cats per character.
        /// </summary>
        private readonly Queue<NoteObject> _soulAPoolQueue = new Queue<NoteObject>(20);
        private readonly Queue<NoteObject> _soulBPoolQueue = new Queue<NoteObject>(5);
        private readonly Queue<NoteObject> _soulARemainPoolQueue = new Queue<NoteObject>(5);
        private readonly Queue<NoteObject> _soulBRemainPoolQueue = new Queue<NoteObject>(5);
        private readonly Queue<NoteObject> _catPoolDaiaQueue = new Queue<NoteObject>(3);
        private readonly Queue<NoteObject> _catPoolHikaruQueue = new Queue<NoteObject>(3);
        private readonly Queue<NoteObject> _catPoolSeikaQueue = new Queue<NoteObject>(3);


        private void Start()
        {
            for (var i = 0; i < 20; i++)
            {
                var ob = Instantiate(_soulAPrefab, _soulAParent);
                ob.gameObject.SetActive(false);
                _soulAPoolQueue.Enqueue(ob);
            }

            for (var i = 0; i < 5; i++)
            {
                var ob = Instantiate(_soulBPrefab, _soulBParent);
                ob.gameObject.SetActive(false);
                _soulBPoolQueue.Enqueue(ob);
            }

            // Each pass makes one cat for each of the three characters, so three passes give three
            // per queue.
            for (var i = 0; i < 3; i++)
            {
                var daia = Instantiate(_catPrefab_daia, _catParent);
                daia.gameObject.SetActive(false);
                _catPoolDaiaQueue.Enqueue(daia);
                var seika = Instantiate(_catPrefab_seika, _catParent);
                seika.gameObject.SetActive(false);
                _catPoolSeikaQueue.Enqueue(seika);
                var hikaru = Instantiate(_catPrefab_hikaru, _catParent);
                hikaru.gameObject.SetActive(false);
                _catPoolHikaruQueue.Enqueue(hikaru);
            }

            // Remain objects reuse the soul prefabs but have their own parents and queues, so they
            // never mix with scrolling notes.
            for (var i = 0; i < 5; i++)
            {
                var ob = Instantiate(_soulAPrefab, _soulARemainParent);
                ob.gameObject.SetActive(false);
                _soulARemainPoolQueue.Enqueue(ob);
            }

            for (var i = 0; i < 5; i++)
            {
                var ob = Instantiate(_soulBPrefab, _soulBRemainParent);
                ob.gameObject.SetActive(false);
                _soulBRemainPoolQueue.Enqueue(ob);
            }
        }

        /// <summary>
        /// Shared by every Rent method. Scale is reset to one because Remain shrinks an object to
        /// 0.7; position and sorting are left for the caller to set.
        /// </summary>
        private NoteObject Rent(Queue<NoteObject> queue, NoteObject prefab, Transform parent)
        {
            if (queue.TryDequeue(out var noteObject))
            {
                noteObject.gameObject.SetActive(true);
                noteObject.transform.localScale = Vector3.one;
                return noteObject;
            }

            // An empty queue is not an error: a new instance is made, and when returned it joins
            // the same queue, growing the pool.
            var newNoteObject = Instantiate(prefab, parent);
            newNoteObject.gameObject.SetActive(true);
            newNoteObject.transform.localScale = Vector3.one;
            return newNoteObject;
        }

        public NoteObject RentSoulA()
        {
            return Rent(_soulAPoolQueue, _soulAPrefab, _soulAParent);
        }

        public NoteObject RentSoulB()
        {
            return Rent(_soulBPoolQueue, _soulBPrefab, _soulBParent);
        }

        public NoteObject RentSoulARemain()
        {
            return Rent(_soulARemainPoolQueue, _soulAPrefab, _soulARemainParent);
        }

        public NoteObject RentSoulBRemain()
        {
            return Rent(_soulBRemainPoolQueue, _soulBPrefab, _soulBRemainParent);
        }

        /// <summary>
        /// Any character other than Daia or Hikaru uses the Seika queue and prefab. The character
        /// is stored on the note so ReturnCat can find its queue.
        /// </summary>
        public NoteObject RentCat(CharacterType characterType)
        {
            var queue = characterType switch
            {
                CharacterType.Daia => _catPoolDaiaQueue,
                CharacterType.Hikaru => _catPoolHikaruQueue,
                _ => _catPoolSeikaQueue
            };

            var prefab = characterType switch
            {
                CharacterType.Daia => _catPrefab_daia,
                CharacterType.Hikaru => _catPrefab_hikaru,
                _ => _catPrefab_seika
            };

            var cat = Rent(queue, prefab, _catParent);
            cat.CharacterType = characterType;
            return cat;
        }

        /// <summary>
        /// Deactivation hides the object until the next Rent reactivates it; each rented object is
        /// meant to come back once, through the method matching how it was rented.
        /// </summary>
        private static void Return(Queue<NoteObject> queue, NoteObject noteObject)
        {
            noteObject.gameObject.SetActive(false);
            queue.Enqueue(noteObject);
        }

        public void ReturnSoulA(NoteObject noteObject)
        {
            Return(_soulAPoolQueue, noteObject);
        }

        public void ReturnSoulB(NoteObject noteObject)
        {
            Return(_soulBPoolQueue, noteObject);
        }

        public void ReturnSoulARemain(NoteObject noteObject)
        {
            Return(_soulARemainPoolQueue, noteObject);
        }

        public void ReturnSoulBRemain(NoteObject noteObject)
        {
            Return(_soulBRemainPoolQueue, noteObject);
        }

        public void ReturnCat(NoteObject noteObject)
        {
            // Uses the character stored by RentCat, with the same Seika fallback, so a cat goes
            // back to the queue it came from.
            var queue = noteObject.CharacterType switch
            {
                CharacterType.Daia => _catPoolDaiaQueue,
                CharacterType.Hikaru => _catPoolHikaruQueue,
                _ => _catPoolSeikaQueue
            };
            Return(queue, noteObject);
        }
    }
}
