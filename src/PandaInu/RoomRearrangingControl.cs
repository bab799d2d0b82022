/*
 * Drives the room background editor. Initialized copies GameData's placement into a working
 * RoomPlacementData, spawns the room point, a camera-roll node and one node per preset room, and
 * hooks up the image picker and touch gestures. Picking a node, loading a photo, dragging,
 * two-finger rotating and scaling, and ResetPlace all change the room point and the working copy.
 * SaveRoomRearranging hands that copy, plus any loaded photo, to GameData. A room number of -1
 * means the camera-roll photo throughout, and GameData.IsLoadRoomTexture acts as a busy flag while
 * a selection is being applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Kakera;
using TelvaBex.PandaInu;
using TMPro;

namespace TelvaBex.PandaInu
{
	/// <summary>
	/// ルーム並び替えシーンの制御クラス
	/// </summary>
	public class RoomRearrangingControl : MonoBehaviour
	{
		//
		//	Field
		//
		[SerializeField]
		private RoomSpriteData roomSpriteData = default;

		/// <summary>
		/// Shared with the gesture code: holds the current edit target (SelectType), the
		/// IsPlaceMove drag flag, and the touch and frame-animation helpers.
		/// </summary>
		[SerializeField]
		private RearrangingSystemSupporter supporter = default;

		[SerializeField]
		private GameObject roomPointPrefab = default;

		[SerializeField]
		private GameObject roomPointCoverPrefab = default;

		[SerializeField]
		private GameObject roomNodePrefab = default;

		[SerializeField]
		private GameObject roomCameraNodePrefab = default;

		/// <summary>
		/// Parent for the camera-roll node and the preset room nodes, created in that order.
		/// </summary>
		[SerializeField]
		private Transform content = default;

		[SerializeField]
		private Unimgpicker unimgpicker = default;

		/// <summary>
		/// Indexed by preset room number, so roomNodes[n] is the node for
		/// roomSpriteData.roomSprites[n].
		/// </summary>
		private List<RearrangingRoomNode> roomNodes = new List<RearrangingRoomNode>();

		// データ保存用(適宜書き込み)
		private RoomPlacementData roomPlaceDataTemp = default;

		// ルームのポイント情報操作用
		private RoomPoint roomPoint = default;

		// カメラロールノード情報操作用
		private RearrangingRoomNode cameraRollNode = default;

		// 選択しているルーム番号
		private int selectRoomNumber;

		// 画像読み込み用
		private string texturePath = string.Empty;

		// 背景画像の作成用
		private Texture2D roomSpriteSouceTemp = default;
		/// <summary>
		/// roomSpriteTemp is cut from roomSpriteSouceTemp; the two are created, destroyed and
		/// handed to GameData as a pair.
		/// </summary>
		private Sprite roomSpriteTemp = default;

		//
		//	Method
		//
		public void Initialized(Transform targetTransform)
		{
			// Edits go into this separate copy and reach GameData only through
			// SaveRoomRearranging.
			roomPlaceDataTemp = new RoomPlacementData
			{
				RoomPlacementNumber = SingletonMonoBehaviour<GameData>.Instance.RoomPlacementData.RoomPlacementNumber,
				Position = SingletonMonoBehaviour<GameData>.Instance.RoomPlacementData.Position,
				EulerAngle = SingletonMonoBehaviour<GameData>.Instance.RoomPlacementData.EulerAngle,
				Scale = SingletonMonoBehaviour<GameData>.Instance.RoomPlacementData.Scale,
			};

			Instantiate(roomPointCoverPrefab, targetTransform);

			// This scale is based on the stored room texture and placement number; a preset chosen
			// later in OnClickSelectButton uses the plain roomOriginScale instead.
			var roomOriginScale = Utility.CalcRoomOriginReSize(
				SingletonMonoBehaviour<GameData>.Instance.RoomTexture,
				SingletonMonoBehaviour<GameData>.Instance.Storage.roomOriginScale,
				roomPlaceDataTemp.RoomPlacementNumber);

			var roomPointObject = Instantiate(roomPointPrefab, targetTransform);
			roomPoint = roomPointObject.GetComponent<RoomPoint>();
			// Tapping the room point stays off until TapChange(true) turns it on.
			roomPoint.SetEnableTapPoint(false);
			roomPoint.SetTransform(
				roomPlaceDataTemp.Position,
				roomPlaceDataTemp.EulerAngle,
				roomPlaceDataTemp.Scale);
			roomPoint.SetRoomSprite(GetRoomSprite());
			roomPoint.SetRoomOriginScale(roomOriginScale);

			var cameraRollNodeGo = Instantiate(roomCameraNodePrefab, content);
			cameraRollNode = cameraRollNodeGo.GetComponent<RearrangingRoomNode>();
			// -1 marks the camera-roll node; SelectRoom, GetRoomSprite and SaveRoomRearranging all
			// treat a negative number as the photo.
			cameraRollNode.SetOnClickSelectButton(() => OnClickSelectButton(-1));
			cameraRollNode.SetEnableSelectFrame(false);

			for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.roomValidMax; i++)
			{
				// A per-iteration copy is needed because a C# for-loop variable is shared by all
				// iterations; capturing i would make every node report roomValidMax when clicked.
				int roomNumber = i;
				var itemRoom = Instantiate(roomNodePrefab, content)
					.GetComponent<RearrangingRoomNode>();
				itemRoom.SetOnClickSelectButton(() => OnClickSelectButton(roomNumber));
				// roomSpriteData.roomSprites must hold at least roomValidMax entries.
				itemRoom.SetRoomImage(roomSpriteData.roomSprites[roomNumber].roomSpriteIcon);
				itemRoom.SetEnableSelectFrame(false);
				roomNodes.Add(itemRoom);
			}

			// Both handlers are removed again in OnDestroy.
			unimgpicker.Completed += PickerOnCompleted;
			unimgpicker.Failed += PickerOnFailure;

			// 初期の配置を反映
			this.selectRoomNumber = roomPlaceDataTemp.RoomPlacementNumber;
			// Highlights the saved choice; SelectRoom also writes selectRoomNumber back into the
			// working copy, here the same value it already had.
			SelectRoom();

			// The gesture subscriptions use roomPoint, so they are set up only after it exists.
			SetObservableRoomMoving();
			SetObservableRoomRotation();
			SetObservableRoomScaling();
		}


		/// <summary>
		/// 生成した背景リソースの削除
		/// </summary>
		public void ResouceDestroy()
		{
			// Destroys the photo texture and sprite made by LoadRoomTexture; the fields themselves
			// are not reset.
			if (roomSpriteSouceTemp != null)
			{
				Destroy(roomSpriteSouceTemp);
			}
			if (roomSpriteTemp != null)
			{
				Destroy(roomSpriteTemp);
			}
		}

		/// <summary>
		/// 編集結果を記録する
		/// </summary>
		public void SaveRoomRearranging()
		{
			SingletonMonoBehaviour<GameData>.Instance.SaveRoomPlacementData(roomPlaceDataTemp);
			// A preset room needs no photo, so the photo resources are released and the path
			// cleared; with the camera roll (-1) they are kept and passed to GameData below.
			if (roomPlaceDataTemp.RoomPlacementNumber >= 0)
			{
				ResouceDestroy();
				this.texturePath = string.Empty;
			}
			if (roomSpriteTemp != null)
			{
				SingletonMonoBehaviour<GameData>.Instance.RoomSprite = this.roomSpriteTemp;
			}
			if (roomSpriteSouceTemp != null)
			{
				SingletonMonoBehaviour<GameData>.Instance.RoomTexture = this.roomSpriteSouceTemp;
			}
			if (this.texturePath != string.Empty)
			{
				SingletonMonoBehaviour<GameData>.Instance.RoomTextureFilePath = this.texturePath;
			}
		}

		/// <summary>
		/// エリアセレクトボタンをクリックした際の挙動
		/// </summary>
		public void OnClickSelectButton( int buttonNumber)
		{
			// While a photo is being picked or loaded the flag stays true, so further taps only
			// play the tap sound.
			if( SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture == false)
			{
				SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture = true;

				// For the photo, selectRoomNumber changes at once, but the highlight and the
				// placement number follow only when LoadRoomTexture succeeds.
				this.selectRoomNumber = buttonNumber;
				if (buttonNumber < 0)
				{
					// The flag stays true here and is cleared by PickerOnFailure or when
					// LoadRoomTexture ends, loaded or not.
					unimgpicker.Show(
						"Select Image",
						"outputfilename",
						1024);
				}
				else
				{
					// 選択しているアイテムの表示更新
					SelectRoom();

					// ルームの大きさと画像の差し替え
					roomPoint.SetRoomOriginScale(
					SingletonMonoBehaviour<GameData>.Instance.Storage.roomOriginScale);
					// SelectRoom has already set RoomPlacementNumber, which GetRoomSprite reads,
					// so this must come after it.
					roomPoint.SetRoomSprite(GetRoomSprite());

					// A preset switch finishes within this call, so the busy flag is cleared right
					// away.
					SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture = false;
				}

			}
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
		}

		/// <summary>
		/// 位置をリセット
		/// </summary>
		public void ResetPlace()
		{
			// Resets the visible object, the working copy and the supporter's target to the same
			// storage defaults; the room choice itself is kept.
			roomPoint.SetTransform(
				SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultPosition,
				SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultEulerAngle,
				SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultScale);

			roomPlaceDataTemp.Position = SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultPosition;
			roomPlaceDataTemp.EulerAngle = SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultEulerAngle;
			roomPlaceDataTemp.Scale = SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultScale;

			supporter.SetTransformTargetObject(
				SingletonMonoBehaviour<GameData>.Instance.Storage.roomDefaultPosition);
		}

		/// <summary>
		/// 背景選択時の処理
		/// </summary>
		public void TapChange(bool isSelect)
		{
			// TapChange(false) only disables tapping; it leaves SelectType and the highlight
			// untouched.
			roomPoint.SetEnableTapPoint(isSelect);
			if (isSelect)
			{
				// The gesture filters below act only while SelectType is BackGround.
				supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.BackGround;

				SelectRoom();
			}
		}

		private void OnDestroy()
		{
			unimgpicker.Completed -= PickerOnCompleted;
			unimgpicker.Failed -= PickerOnFailure;
		}

		private void PickerOnCompleted(string path)
		{
			// The coroutine runs on this component, so Unity stops it if this GameObject is
			// destroyed or deactivated.
			this.StartCoroutine(LoadRoomTexture(path));
		}

		private void PickerOnFailure(string message)
		{
			Debug.Log($"<Texture> message = {message}");
			this.texturePath = string.Empty;
			// Ends the busy state started in OnClickSelectButton; any previously loaded photo is
			// left as it was.
			SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture = false;
		}

		private IEnumerator LoadRoomTexture(string loadFilePath)
		{
			string loadPath = "file://" + loadFilePath;
			// The using block disposes the request once the texture has been taken out.
			using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(loadPath))
			{
				yield return www.SendWebRequest();

				// Cleared on success and on error alike, ending the busy state.
				SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture = false;
				if (www.isHttpError || www.isNetworkError)
				{
					// The photo shown before stays, with its textures and path, so
					// SaveRoomRearranging does not store a failed file.
					Debug.LogError($"isHttpError = {www.isHttpError} : isNetworkError = {www.isNetworkError}");
				}
				else
				{
					// 使用していたテクスチャを解放
					if (roomSpriteSouceTemp != null)
					{
						// The previous photo is destroyed before being replaced, so repeated picks
						// do not keep old textures alive.
						Destroy(roomSpriteSouceTemp);
					}
					if (roomSpriteTemp != null)
					{
						Destroy(roomSpriteTemp);
					}

					this.texturePath = loadPath;
					roomSpriteSouceTemp = DownloadHandlerTexture.GetContent(www);

					// -1 tells the scale calculation that this is a camera-roll photo.
					var roomOriginScale = Utility.CalcRoomOriginReSize(
						roomSpriteSouceTemp,
						SingletonMonoBehaviour<GameData>.Instance.Storage.roomOriginScale,
						-1);

					// The sprite spans the whole texture, e.g. a 1024×768 image gives Rect(0, 0,
					// 1024, 768), with the pivot taken from storage.
					roomSpriteTemp = Sprite.Create(
					roomSpriteSouceTemp,
					new Rect(0f, 0f, roomSpriteSouceTemp.width, roomSpriteSouceTemp.height),
					SingletonMonoBehaviour<GameData>.Instance.Storage.roomTexturePivot);

					roomPoint.SetRoomOriginScale(roomOriginScale);
					roomPoint.SetRoomSprite(roomSpriteTemp);

					// selectRoomNumber is -1 from OnClickSelectButton, so this highlights the
					// camera-roll node and sets the placement number to -1.
					SelectRoom();
				}

			}
		}

		private void SelectRoom()
		{
			cameraRollNode.SetEnableSelectFrame(false);
			// Every frame is cleared first so exactly one node ends up highlighted;
			// selectRoomNumber must be negative or below roomValidMax.
			for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.roomValidMax; i++)
			{
				roomNodes[i].SetEnableSelectFrame(false);
			}

			if (selectRoomNumber < 0)
			{
				cameraRollNode.SetEnableSelectFrame(true);
				supporter.SelectFrameFadeAnimation(
					true,
					cameraRollNode.SelectFrame);
			}
			else
			{
				roomNodes[selectRoomNumber].SetEnableSelectFrame(true);
				supporter.SelectFrameFadeAnimation(
					true,
					roomNodes[selectRoomNumber].SelectFrame);
			}

			// After Initialized, this is the only place in this class that changes
			// RoomPlacementNumber.
			roomPlaceDataTemp.RoomPlacementNumber = selectRoomNumber;
		}

		private Sprite GetRoomSprite()
		{
			// For the photo, GameData's current room sprite is used, falling back to preset 0 when
			// none is set.
			if (roomPlaceDataTemp.RoomPlacementNumber < 0)
			{
				var sprite = SingletonMonoBehaviour<GameData>.Instance.RoomSprite;
				if (sprite != null)
					return sprite;
				return roomSpriteData.roomSprites[0].roomSprite;
			}
			else
			{
				return roomSpriteData.roomSprites[roomPlaceDataTemp.RoomPlacementNumber].roomSprite;
			}
		}

		/// <summary>
		/// 移動時の処理
		/// </summary>
		private void SetUpPlacePosition()
		{
			// Runs once per drag: the flag is cleared so later calls in the same gesture do
			// nothing.
			if (!supporter.IsPlaceMove) return;
			supporter.IsPlaceMove = false;

			// The working position is updated only here, when a drag ends or a two-finger gesture
			// starts.
			roomPlaceDataTemp.Position = roomPoint.transform.position;
			supporter.SetTransformTargetObject(roomPoint.transform.position);
		}

		/// <summary>
		/// 移動用の監視
		/// </summary>
		private void SetObservableRoomMoving()
		{
			// Added at runtime to the room point, so pointer events on it feed the streams below.
			var observableTrigger = roomPoint.gameObject.AddComponent<ObservableEventTrigger>();

			// Shared by the pointer-down and drag handlers through their closures.
			var tapPosition = Vector3.zero;

			observableTrigger.OnPointerDownAsObservable()
				.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.BackGround
				&& !supporter.IsPlaceMove)
				.Subscribe(_ =>
				{
					// タップポジションを記録
					supporter.IsPlaceMove = true;
					tapPosition = supporter.TapWorldPosition();
				})
				.AddTo(this);

			observableTrigger.OnDragAsObservable()
				.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.BackGround)
				.Where(_ => supporter.IsPlaceMove)
				.Where(_ => supporter.CanPlaceMoving())
				.Subscribe(_ =>
				{
					// タップからの流れでオブジェクトを移動
					var diff = supporter.TapWorldPosition() - tapPosition;
					// Offsets from the last committed position, not the current one. Example:
					// committed (1,0,0), tap at (2,2,0), finger now at (3,2,0) gives diff (1,0,0)
					// and places the room at (2,0,0).
					roomPoint.transform.position = roomPlaceDataTemp.Position + diff;
				})
				.AddTo(this);

			observableTrigger.OnPointerUpAsObservable()
				.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.BackGround)
				.Where(_ => supporter.IsPlaceMove)
				.Subscribe(_ =>
				{
					// Commits the dragged position into the working copy.
					SetUpPlacePosition();
				})
				.AddTo(this);
		}

		/// <summary>
		///	フレンドの回転に関する監視
		/// </summary>
		private void SetObservableRoomRotation()
		{

			var rotate = supporter.GetObservableRotation();
			// rotate is zipped with itself shifted by one, so values 10, 15, 18 arrive as (10,15)
			// then (15,18); each pairing stream runs until stop emits.
			var stop = supporter.GetStopObservaleTransform();

			// 回転時の座標を設定
			this.UpdateAsObservable()
				.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.BackGround)
				.Where(_ => supporter.IsTouchStart(1))
				.Subscribe(_ =>
				{
					// A drag in progress is committed first, so the two-finger gesture starts from
					// a saved position.
					SetUpPlacePosition();

					// 入力開始から入力終了の間に前の座標を取得し保持
					// 結果からデータのキャプチャを行う
					Observable.Zip(rotate, rotate.Skip(1))
					.TakeUntil(stop)
					.Subscribe(degree =>
					{
						// Clearing the flag blocks the one-finger drag handlers while two fingers
						// are rotating.
						supporter.IsPlaceMove = false;

						// 移動用タップを殺す
						Vector3 rotationEular = supporter.CalcRotationEulerAngle(
							degree[0], degree[1], roomPoint.transform);

						Quaternion rotation = Quaternion.Euler(rotationEular);
						// The rotation is replaced outright with the computed Euler angles, which
						// also become the working EulerAngle.
						roomPoint.transform.rotation = rotation;

						// データ保持
						roomPlaceDataTemp.EulerAngle = rotationEular;
					});
				})
				.AddTo(this);
		}

		/// <summary>
		///	フレンドの拡縮に関する監視
		/// </summary>
		private void SetObservableRoomScaling()
		{

			// Same pairing as rotation: consecutive scaling values are zipped into (previous,
			// current) until stop emits.
			var scaling = supporter.GetObservableScaling();
			var stop = supporter.GetStopObservaleTransform();



			// 拡大縮小時の座標を設定
			this.UpdateAsObservable()
				.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.BackGround)
				.Where(_ => supporter.IsTouchStart(1))
				.Subscribe(_ =>
				{
					SetUpPlacePosition();

					// 入力開始から入力終了の間に前の座標を取得し保持
					// 結果からデータのキャプチャを行う
					Observable.Zip(scaling, scaling.Skip(1))
					.TakeUntil(stop)
					.Subscribe(length =>
					{
						// Blocks dragging during the scaling gesture, as in rotation.
						supporter.IsPlaceMove = false;

						// 移動用タップを殺す
						Vector3 scale = supporter.CalcScalingValue(
							length[0], length[1], roomPoint.transform.localScale,
							RearrangingSystemSupporter.EditSelectType.BackGround);

						// スケール反映
						roomPoint.transform.localScale = scale;

						// データ保持
						roomPlaceDataTemp.Scale = scale;
					});
				})
				.AddTo(this);
		}
	}
}
