/*
 * Uploads the local save and its metadata to the game backend and reads remote save data.
 * UploadSaveData serializes the save and sends it either fully or in part. Only after that
 * succeeds does it upload freshly built metadata, so the caller's callback gets a single Result
 * from whichever step ends the chain. Backend errors whose JSON type marks the player as missing
 * or invalid are reported as a deactivated device. Remote data counts as a save only when both
 * keys are present. CreateMismatchData pairs the remote metadata with a snapshot of the local
 * metadata.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.GameBackend;
using UnityEngine;

namespace BrataRen.MergeDragons {
	public static class GGCloudHandler {
		
		private const string SAVE_DATA_KEY = "save_data";
		private const string SAVE_METADATA_KEY = "save_metadata";

		/// <summary>
		/// HasRemoteSaveData requires every key in this list.
		/// </summary>
		private static readonly List<string> requiredRemoteDataKeys = new List<string>(){ SAVE_DATA_KEY, SAVE_METADATA_KEY };

		/// <summary>
		/// Covers only the JSON fields ShouldDeactivatePlayer reads, which are result.type and
		/// result.status.
		/// </summary>
		[Serializable]
		public class BackendResponse {
			
			[Serializable]
			public class Result {
				
				public string status;
				public string type;
			}

			public Result result;
		}
		
		/// <summary>
		/// Returns false for a null dictionary or when either key is missing.
		/// </summary>
		public static bool HasRemoteSaveData( Dictionary<string, string> remoteData ) {

			if( remoteData == null ) return false;

			foreach( string key in requiredRemoteDataKeys ) {

				if( remoteData.ContainsKey( key ) == false ) return false;
			}

			return true;
		}
		
		public static void UploadSaveData( Dictionary<string, string> data, bool isPartial, Action<Result> callback ) {

			Debug.Log( "[CloudSave] Uploading save data" );

			string saveDataStr = GGJson.Serialize( data );
			
			// A null or empty serialization is reported as Fail_Serialization, and nothing is
			// sent.
			if( string.IsNullOrEmpty( saveDataStr ) ) {

				Debug.Log( "[CloudSave] Save data couldn't be serialized" );
				
				if( callback != null ) {

					callback( Result.Fail_Serialization );
				}

				return;
			}
			
			// Both backend calls share this signature, so the partial flag only swaps which one is
			// invoked.
			Action<string, string, Action, Action<GameBackendServiceException>> setDataHandle = GameBackend.PersistencyModule.SetData;
			if ( isPartial )
			{
				Debug.Log("[CloudSave] Doing a partial save.");
				setDataHandle = GameBackend.PersistencyModule.SetDataPartially;
			}

			setDataHandle( SAVE_DATA_KEY, saveDataStr, () => {

				Debug.Log( "[CloudSave] Save data is uploaded." );
				
				// Metadata is built at this moment, so it reflects the state at upload time. The
				// metadata upload's result becomes the overall result.
				UploadMetaData( CreateMetaData(), result => {

					if( callback != null ) {

						callback( result );
					}
				} );
			}, ( ex ) => {
				
				// A deactivation error is reported as Fail_DeactivedDevice so the caller can treat
				// it as having no backend save.
				if( ShouldDeactivatePlayer( ex ) ) {
					
					Debug.LogError( $"[CloudSave] Fatal error. Deactivating device: {ex}" );
					
					// Even sending the data doesn't work, kinda means the player has been reset/deactivated etc...
					// So we can treat it like no save data found on backend and start new game
					if( callback != null ) {

						callback( Result.Fail_DeactivedDevice );
					}
				}
				else {
					
					Debug.LogError( $"[CloudSave] Exception while setting data to backend: {ex}" );
					
					if( callback != null ) {
							
						callback( Result.Fail_BackendException );
					}
				}
			} );
		}

		/// <summary>
		/// Returns true only when the raw JSON deserializes to a result whose type matches one of
		/// the three codes. Empty JSON, a missing result or an empty type all give false.
		/// </summary>
		public static bool ShouldDeactivatePlayer( GameBackendServiceException ex ) {

			const string player_deactivation_value = "ERROR_GAME_DATA_NOT_FOUND";
			const string player_reactivation_value = "ERROR_INVALID_PLAYER_ID";
			const string player_not_found_value = "ERROR_PLAYER_NOT_FOUND";

			// Checking if the response type is one of the player deactivation errors
			if( string.IsNullOrEmpty( ex.rawAsJSON ) == false ) {

				BackendResponse response = GGJson.Deserialize<BackendResponse>( ex.rawAsJSON );
				if( response != null && response.result != null && string.IsNullOrEmpty( response.result.type ) == false ) {

					return response.result.type.Equals( player_deactivation_value ) || response.result.type.Equals( player_reactivation_value ) || response.result.type.Equals( player_not_found_value );
				}
			}

			return false;
		}
		
		/// <summary>
		/// Returns null when the save key is missing.
		/// </summary>
		public static string ExtractSaveDataFromRemoteData( Dictionary<string, string> remoteData ) {
			
			if (!remoteData.ContainsKey(SAVE_DATA_KEY)) {
				return null;
			}

			return remoteData[SAVE_DATA_KEY];
		}
			
		public static void UploadMetaData( GGSaveMetaData metaData, Action<Result> callback ) {

			Debug.Log( "[CloudSave] Uploading meta data" );

			string serializedMetadata = GGJson.Serialize( metaData );
			
			// If serialization fails, the callback gets Fail_Serialization and no request is made.
			if( serializedMetadata == null ) {

				Debug.Log( "[CloudSave] Cloudn't serialize meta data" );

				if( callback != null ) {

					callback( Result.Fail_Serialization );
				}
			}
			else {
			
				GameBackend.PersistencyModule.SetData( SAVE_METADATA_KEY, serializedMetadata, () => {
					
					Debug.Log("[CloudSave] meta data is uploaded");
					
					if( callback != null ) {

						callback( Result.Success );
					}
				}, ( ex ) => {
					
					Debug.LogError( $"[CloudSave] Exception while getting metadata from backend: {ex}" );
					
					if( callback != null ) {
							
						callback( Result.Fail_BackendException );
					}
				} );
			}
		}

		/// <summary>
		/// Takes a snapshot of local progress: the current time, total stars, dragon power in all
		/// camps, the app version and the stored friend tag.
		/// </summary>
		public static GGSaveMetaData CreateMetaData() {

			return new GGSaveMetaData {
				date        = DateTime.Now,
				stars       = LevelDataManager.TotalStarsEarned,
				dragonPower = LevelDataManager.GetTotalDragonPowerInAllCamps(),
				appVersion  = GGApp.AppVersion,
				friendTag   = GGServices.GetDB().GetString( "FRIEND_TAG", null )
			};
		}

		/// <summary>
		/// Returns null when the metadata key is missing or its JSON does not deserialize.
		/// </summary>
		public static GGCloudSaveMismatch CreateMismatchData( Dictionary<string, string> remoteData ) {

			if( remoteData.ContainsKey( SAVE_METADATA_KEY ) == false ) return null;

			GGSaveMetaData remoteMetaData = GGJson.Deserialize<GGSaveMetaData>( remoteData[ SAVE_METADATA_KEY ] );
			if( remoteMetaData == null ) return null;

			return new GGCloudSaveMismatch {
				localMetadata  = CreateMetaData(),
				remoteMetadata = remoteMetaData,
				remoteData     = remoteData,
			};
		}

		public enum Result {
			Success,
			Fail_BackendException,
			Fail_DeactivedDevice,
			Fail_Serialization,
			Fail_NoRemoteData,
			Fail_MissingFiles,
			Fail_IO,
		}
	}
}
