/*
 * Arbor state that waits on the chapter select buttons: a play click follows playLink and a close
 * click follows closeLink.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash.ChapterSelect
{
    public sealed class ChapterSelectState : StateBehaviour
    {
        [Inject] private ChapterSelectUI chapterSelectUI;

        [SerializeField] private StateLink playLink;
        [SerializeField] private StateLink closeLink;

        public override void OnStateBegin()
        {
            // Both subscriptions are bound to CancellationTokenOnEnd, so each entry into the state
            // makes fresh subscriptions rather than piling up handlers from earlier entries.
            chapterSelectUI.OnPlayButtonClickAsObservable
                           .Subscribe(_ => Transition(playLink))
                           .AddTo(CancellationTokenOnEnd);
            chapterSelectUI.OnCloseButtonClickAsObservable
                           .Subscribe(_ => Transition(closeLink))
                           .AddTo(CancellationTokenOnEnd);
        }
    }
}
