/*
 * Collects save requests for one container and runs them as one save. The first batched request
 * starts a timer driven by the host's LateUpdate; once the configured duration has passed in real
 * time, all queued requests are saved together. A pending container save covers every property, so
 * its callbacks and all property callbacks share one result; otherwise only the queued properties
 * are saved. The immediate methods queue their request and then save everything pending at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valtanix.Data
{
	internal class SaveRequestBatcher
	{
		#region Public Methods

		public bool IsEnabled { get; private set; }

		#endregion

		#region Private Properties

		private float batchingDuration;

		/// <summary>
		/// Taken from Time.realtimeSinceStartup, so the wait is not affected by Time.timeScale.
		/// </summary>
		private float batchingStartTime;

		private bool isBatchInProgress;

		private DataContainerController dataContainerController;

		///<summary>List of callbacks from container save that should be called when batch ends</summary>
		private readonly List<Action<bool>> batchedSaveContainerCalls = new List<Action<bool>>();

		///<summary>List of properties and their callbacks from property save that should be called when batch ends</summary>
		private readonly Dictionary<PropertyData, List<Action<PropertyData, bool>>> batchedSavePropertyCalls
			= new Dictionary<PropertyData, List<Action<PropertyData, bool>>>();

		#endregion

		#region Public Methods

		public void Initialize(DataContainerController controller, bool saveBatchingEnabled, float saveBatchingDuration)
		{
			dataContainerController = controller;
			IsEnabled = saveBatchingEnabled;
			batchingDuration = saveBatchingDuration;
		}

		public void Deinitialize()
		{
			IsEnabled = false;
			// This only ends the timer; queued requests stay in the lists and their callbacks are
			// not called here.
			EndBatch();
		}

		public void BatchContainerSave(Action<bool> saveCallback)
		{
			Log.InfoFormat("Batching save container request for container '{0}'", dataContainerController.Key);

			BeginBatchIfNotStarted();

			BatchContainerSaveInternal(saveCallback);
		}

		public void BatchPropertySave(PropertyData propertyData, Action<PropertyData, bool> saveCallback)
		{
			Log.InfoFormat("Batching save property request for property '{0}'", propertyData.Key);

			BeginBatchIfNotStarted();

			BatchPropertySaveInternal(propertyData, saveCallback);
		}

		public void SaveContainerImmediate(Action<bool> saveCallback)
		{
			Log.InfoFormat("Saving all batched request immediately for container '{0}'", dataContainerController.Key);

			BatchContainerSaveInternal(saveCallback);

			// Requests batched earlier are saved in the same call, and the timer is stopped.
			EndBatchAndSave(true);
		}

		public void SavePropertyImmediate(PropertyData propertyData, Action<PropertyData, bool> saveCallback)
		{
			Log.InfoFormat("Saving all batched request immediately for container of property '{0}'", propertyData.Key);

			BatchPropertySaveInternal(propertyData, saveCallback);

			EndBatchAndSave(true);
		}

		#endregion

		#region Private Methods

		private void SaveBatchedRequests(bool isImmediate)
		{
			// The requests of this save are taken out of the lists, so requests batched while it is
			// under way wait for the next one.
			var savePropertyCalls = new Dictionary<PropertyData, List<Action<PropertyData, bool>>>(batchedSavePropertyCalls);
			var saveContainerCalls = new List<Action<bool>>(batchedSaveContainerCalls);
			batchedSavePropertyCalls.Clear();
			batchedSaveContainerCalls.Clear();
			// If container save occurs, do not process others, save all
			if (saveContainerCalls.Count > 0)
			{
				Log.InfoFormat("Executing batched save call for container '{0}'", dataContainerController.Key);
				dataContainerController.FilterAndSavePropertiesInternal(isImmediate, result =>
				{
					// Call all property callbacks
					foreach (var pair in savePropertyCalls)
					{
						foreach (var call in pair.Value)
						{
							if (call != null)
							{
								call(pair.Key, result);
							}
						}
					}
					// Call all container save callbacks
					foreach (var call in saveContainerCalls)
					{
						// Container callbacks may be null, as BatchContainerSaveInternal adds them
						// unchecked.
						if (call != null)
						{
							call(result);
						}
					}
				});
			}
			// Save only selected properties
			else
			{
				Log.InfoFormat("Executing batched save call for '{0}' {1} in container '{2}'", savePropertyCalls.Count, savePropertyCalls.Count == 1 ? "property" : "properties", dataContainerController.Key);
				dataContainerController.SaveProperties(savePropertyCalls.Keys, isImmediate, result =>
				{
					// Call all callbacks
					foreach (var pair in savePropertyCalls)
					{
						foreach (var call in pair.Value)
						{
							// No null check is needed here, since BatchPropertySaveInternal never
							// adds a null callback.
							call(pair.Key, result);
						}
					}
				});
			}
		}

		private void BatchContainerSaveInternal(Action<bool> saveCallback)
		{
			batchedSaveContainerCalls.Add(saveCallback);
		}

		private void BatchPropertySaveInternal(PropertyData propertyData, Action<PropertyData, bool> saveCallback)
		{
			List<Action<PropertyData, bool>> callbacks;
			// The entry is created even when saveCallback is null, so the property is still saved;
			// repeated requests for one property add callbacks but save it once.
			if (!batchedSavePropertyCalls.TryGetValue(propertyData, out callbacks))
			{
				callbacks = new List<Action<PropertyData, bool>>();
				batchedSavePropertyCalls[propertyData] = callbacks;
			}

			if (saveCallback != null)
			{
				callbacks.Add(saveCallback);
			}

		}

		private void BeginBatchIfNotStarted()
		{
			if (!isBatchInProgress)
			{
				BeginBatch();
			}
		}

		private void BeginBatch()
		{
			// Subscribed once per batch, as isBatchInProgress blocks a second BeginBatch until
			// EndBatch unsubscribes.
			global::Core.MonoBehaviourHost.LateUpdate += MonoBehaviourHostOnLateUpdate;

			isBatchInProgress = true;
			batchingStartTime = Time.realtimeSinceStartup;
		}

		private void EndBatchAndSave(bool isImmediate)
		{
			// EndBatch runs before the save, so a request made from a callback during the save
			// starts its own timer rather than having it removed afterwards.
			EndBatch();
			SaveBatchedRequests(isImmediate);
		}

		private void EndBatch()
		{
			global::Core.MonoBehaviourHost.LateUpdate -= MonoBehaviourHostOnLateUpdate;

			isBatchInProgress = false;
		}

		#endregion

		#region Callbacks

		private void MonoBehaviourHostOnLateUpdate()
		{
			// E.g. with a duration of 2 and a start at 10.0, the first LateUpdate at 12.0 or later
			// saves; a duration of 0 saves on the next LateUpdate.
			if (Time.realtimeSinceStartup - batchingStartTime >= batchingDuration)
			{
				EndBatchAndSave(false);
			}
		}
		#endregion
	}
}
