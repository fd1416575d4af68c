/*
 * Static publish/subscribe hub keyed by event struct type. AddListener registers an IObserver<T>
 * once under typeof(T), Trigger calls OnTrigger on each registered listener, and RemoveListener
 * drops a listener and any entry left empty. Dispatch walks a pooled snapshot, so listeners may
 * subscribe or unsubscribe during a callback.
 */
using System;
using System.Collections.Generic;

namespace Alvimex {
	public static class KdSubject {

		#region Members
		/// <summary>
		/// subscriberのリスト
		/// </summary>
		static Dictionary<Type, List<ObserverBase>> subscribersList;


		/// <summary>
		/// subscriberListPoolのリスト
		/// </summary>
		static Queue<List<ObserverBase>> subscriberListPool;
		#endregion


		/// <summary>
		/// Three spare lists of 20 let up to three nested Trigger calls run without allocating.
		/// </summary>
		static KdSubject() {
			subscriberListPool = new Queue<List<ObserverBase>>(3);

			subscribersList = new Dictionary<Type, List<ObserverBase>>(3);
			subscriberListPool.Enqueue(new List<ObserverBase>(20));
			subscriberListPool.Enqueue(new List<ObserverBase>(20));
			subscriberListPool.Enqueue(new List<ObserverBase>(20));
		}

		/// <summary>
		/// リスナーを追加する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listener"></param>
		public static void AddListener<T>(IObserver<T> listener) where T : struct {
			Type eventType = typeof(T);

			if (!subscribersList.ContainsKey(eventType)) {
				subscribersList[eventType] = new List<ObserverBase>(20);
			}

			// Registering the same listener twice is ignored, so it is called once per event.
			if (!SubscriptionExists(eventType, listener)) {
				subscribersList[eventType].Add(listener);
			}
		}

		/// <summary>
		/// リスナーを削除する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listener"></param>
		public static void RemoveListener<T>(IObserver<T> listener) where T : struct {
			Type eventType = typeof(T);

			if (!subscribersList.ContainsKey(eventType)) {
				return;
			}

			List<ObserverBase> subscriberList = subscribersList[eventType];

			for (int i = 0; i < subscriberList.Count; i++) {
				if (subscriberList[i] == listener) {
					subscriberList.Remove(subscriberList[i]);

					// Remove Dictionary Entry if there are no more subscribers
					if (subscriberList.Count == 0) {
						// Dropping the empty entry lets Trigger return at once for types with no
						// listeners.
						subscribersList.Remove(eventType);
					}

					return;
				}
			}
		}

		/// <summary>
		/// イベントを送信する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="newEvent"></param>
		public static void Trigger<T>(T newEvent) where T : struct {
			List<ObserverBase> currentSubscriberList;

			if (!subscribersList.TryGetValue(typeof(T), out currentSubscriberList)) {
				return;
			}

			// Each Trigger takes its own list, so a listener that triggers another event does not
			// disturb this snapshot. Lists created while the pool is empty are returned
			// afterwards, so the pool grows.
			var listenerList = subscriberListPool.Count > 0 ? subscriberListPool.Dequeue() : new List<ObserverBase>(20);
			listenerList.AddRange(currentSubscriberList);

			for (int i = 0; i < listenerList.Count; i++) {
				// A listener removed during this dispatch is skipped because it has left the live
				// list; one added during it is not in the snapshot and waits for the next event.
				for (int j = 0; j < currentSubscriberList.Count; j++) {
					if (listenerList[i] == currentSubscriberList[j]) {
						var listener = listenerList[i] as IObserver<T>;

						listener.OnTrigger(newEvent);
						break;
					}
				}
			}

			listenerList.Clear();
			subscriberListPool.Enqueue(listenerList);
		}

		/// <summary>
		/// リスナーが重複登録しているかチェックする
		/// </summary>
		/// <param name="type"></param>
		/// <param name="receiver"></param>
		/// <returns></returns>
		static bool SubscriptionExists(Type type, ObserverBase receiver) {
			List<ObserverBase> receivers;

			if (!subscribersList.TryGetValue(type, out receivers)) {
				return false;
			}

			bool exists = false;

			// Reference comparison with ==, the same test RemoveListener and Trigger use.
			for (int i = 0; i < receivers.Count; i++) {
				if (receivers[i] == receiver) {
					exists = true;
					break;
				}
			}

			return exists;
		}


	}
}
