// Library replacement (working): UniRx's UI observables: a listener per subscription, removed on dispose.
using System;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            System.Reactive.Linq.Observable.Create<Unit>(observer =>
            {
                void OnClick() => observer.OnNext(Unit.Default);
                button.onClick.AddListener(OnClick);
                return Disposable.Create(() => button.onClick.RemoveListener(OnClick));
            });
    }
}

namespace UniRx.Triggers
{
    /// <summary>
    /// UniRx's trigger completes its stream when the object is destroyed; this one never calls
    /// OnCompleted, so subscribers stay until disposed.
    /// </summary>
    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        internal readonly Subject<PointerEventData> Subject = new();
        public void OnPointerDown(PointerEventData eventData) => Subject.OnNext(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            var trigger = component.GetComponent<ObservablePointerDownTrigger>() ??
                component.gameObject.AddComponent<ObservablePointerDownTrigger>();
            return trigger.Subject;
        }
    }
}
