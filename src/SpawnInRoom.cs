/*
 * Fills rooms of a generated dungeon as the player enters them and tracks when each room is
 * cleared. ListenToRooms takes RoomGenerator's room list and subscribes to every RoomScript under
 * roomParent. Entering an uncleared room dispatches on its type to spawn enemies, a boss, a shop
 * or treasure; challenge rooms only hand off to PlayerDebuff. Enemy deaths arrive through
 * DefensiveStats and count down enemyNumber, and at zero ClearRoom removes the walls and places a
 * reward. Random values are re-rolled every frame in Update, and every spawned object is parented
 * under spawns so ResetAll can remove them together.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine; using UnityEngine.Tilemaps; using System;using static XPManager;


public class SpawnInRoom : MonoBehaviour
{
	private void Awake()
	{
		// Awake only publishes the singleton and finds the audio manager; reading room bounds
		// waits for Start, after other objects' Awake calls have run.
		this.audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
		SpawnInRoom.Instance = this;
	}

	private void Start()
	{
		// A room's origin cell is its lin or col times constLin or constCol, and roomArea.size
		// bounds the random offset inside it.
		this.roomArea = RoomGenerator.Instance.GetRoomArea();
		this.constLin = RoomGenerator.Instance.GetConstLin();
		this.constCol = RoomGenerator.Instance.GetConstCol();
	}

	public void ListenToRooms()
	{
		// This keeps the generator's list reference rather than a copy, so rooms must already be
		// generated; each call adds one more handler to every RoomScript.
		this.rooms = RoomGenerator.Instance.rooms;
		foreach (RoomScript roomScript in this.roomParent.GetComponentsInChildren<RoomScript>())
		{
			roomScript.OnRoomChanged += new EventHandler<RoomScript.OnRoomChangedEventArgs>(this.roomPoint_OnRoomChanged);
		}
	}

	private void roomPoint_OnRoomChanged(object sender, RoomScript.OnRoomChangedEventArgs e)
	{
		// currentRoom changes on leaving as well as entering, and enemy deaths clear whichever
		// room is current when the count reaches zero.
		this.currentRoom = e.index;
		if (!e.isInBox)
		{
			// Leaving a room hides its minimap entry; the Count check skips this while the list is
			// empty.
			if (this.rooms.Count > 0)
			{
				this.rooms[e.index].minimapRoom.Hide();
			}
		}
		else if (e.isInBox)
		{
			this.rooms[e.index].minimapRoom.Show();
			// A cleared room is only shown on the minimap, so re-entering it spawns nothing.
			if (!this.rooms[e.index].isCleared)
			{
				switch (this.rooms[e.index].roomType)
				{
				case RoomType.Regular:
					this.SpawnRegularRoom(e.index);
					break;
				case RoomType.Challange:
					// Nothing is spawned here and the room stays uncleared.
					PlayerDebuff.Instance.ReadStats(e.index);
					break;
				case RoomType.Boss:
					this.SpawnBossRoom(e.index);
					break;
				case RoomType.Shop:
					this.SpawnShopRoom(e.index);
					// Shop and treasure rooms have no enemies, so they are marked cleared at once;
					// their spawn methods also add to roomsCleared.
					this.rooms[e.index].isCleared = true;
					break;
				case RoomType.Treasure:
					this.SpawnTreasureRoom(e.index);
					this.rooms[e.index].isCleared = true;
					break;
				default:
					break;
				}
			}
		}
	}

	public RoomData GetCurrentRoomData()
	{
		return this.rooms[this.currentRoom];
	}

	private void SpawnRegularRoom(int index)
	{
		// enemyNumber is both the spawn count and the live counter that the death handler
		// decrements.
		this.enemyNumber = this.randomEnemyNumber;
		this.SpawnRegularRoomEnemies(index, false, 0f, 0f);
	}

	public void SpawnChallengeRoom(int index, int extraEnemies, float newKnockback, float enemyAcceleration)
	{
		// For example, a randomEnemyNumber of 7 with 3 extraEnemies spawns 10 enemies.
		this.enemyNumber = this.randomEnemyNumber + extraEnemies;
		this.SpawnRegularRoomEnemies(index, true, newKnockback, enemyAcceleration);
	}

	private void SpawnRegularRoomEnemies(int index, bool isChallenge, float newKnockback, float enemyAcceleration)
	{
		int num = this.enemyNumber;
		float scale = RoomGenerator.Instance.GetScale();
		for (int i = 0; i < num; i++)
		{
			// The int Random.Range excludes its maximum, so with size.x 12, lin 2 and constLin 20
			// the chosen cell column is 40 to 51.
			this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
			this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
			Vector3Int position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
			// CellToWorld gives the cell's corner, and the half-unit offset moves the point toward
			// its centre.
			Vector3 vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
			// Any collider on the roomTiles layer within radius 0.4 marks the cell as blocked, and
			// the loop draws cells until one is free.
			Collider2D collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			while (collider2D != null)
			{
				this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
				this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
				position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
				vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
				collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			}
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.enemy, vector, Quaternion.identity);
			EnemyScript component = gameObject.GetComponent<EnemyScript>();
			// Health and both damage bounds scale by the generator's factor; health 50 at scale
			// 1.5 becomes 75.
			float num2 = component.GetHealth() * scale;
			component.SetHealth(num2);
			float lower = component.GetDamageLower() * scale;
			float upper = component.GetDamageUpper() * scale;
			component.SetDamage(lower, upper);
			// Only challenge spawns override knockback duration and acceleration.
			if (isChallenge)
			{
				component.SetKnockbackDuration(newKnockback);
				component.SetAcceleration(enemyAcceleration);
			}
			// With worldPositionStays false the spawn position is read relative to spawns; the
			// parenting is what ResetAll relies on.
			gameObject.transform.SetParent(this.spawns.transform, false);
			// Each enemy's death feeds enemyDefensiveStats_OnDeathStatus, which drives the clear.
			gameObject.GetComponent<DefensiveStats>().OnDeathStatus += this.enemyDefensiveStats_OnDeathStatus;
		}
		// Walls close the room after spawning and are removed by ClearRoom.
		RoomGenerator.Instance.SpawnWalls(this.rooms[index]);
	}

	private void SpawnShopRoom(int index)
	{
		this.roomsCleared++;
		// The room's centre is computed from cell counts and used directly as a position, without
		// CellToWorld.
		Vector3 position = new Vector3((float)(this.rooms[index].lin * this.constLin) + (float)this.roomArea.size.x / 2f, (float)(this.rooms[index].col * this.constCol) + (float)this.roomArea.size.y / 2f);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.shopKeeper, position, Quaternion.identity);
		gameObject.transform.SetParent(this.spawns.transform, false);
		ShopKeeper component = gameObject.GetComponent<ShopKeeper>();
		// Fills shop slots 0, 1 and 2.
		for (int i = 0; i <= 2; i++)
		{
			WorldItem worldItem = UnityEngine.Object.Instantiate<WorldItem>(this.worldItem);
			Item item = worldItem.PickItemShopPool(this.randomItem);
			// The pick uses the value from the last Update or the previous slot, and re-rolling
			// here gives the next slot a new draw.
			this.randomItem = UnityEngine.Random.Range(1, 100);
			// The temporary WorldItem is only a picker for the shop pool; destroying its object leaves
			// the Item reference passed to the shopkeeper.
			UnityEngine.Object.Destroy(worldItem.gameObject);
			component.SetItem(i, this.randomPrice, item);
			// Prices range from 100 to 139, the next slot using this new roll.
			this.randomPrice = UnityEngine.Random.Range(100, 140);
		}
	}

	private void SpawnTreasureRoom(int index)
	{
		this.roomsCleared++;
		// Integer halving of the 5 to 9 roll places 2 to 4 treasure items.
		int num = this.randomEnemyNumber / 2;
		for (int i = 0; i < num; i++)
		{
			this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
			this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
			Vector3Int position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
			Vector3 vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
			Collider2D collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			while (collider2D != null)
			{
				this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
				this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
				position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
				vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
				collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			}
			WorldItem worldItem = UnityEngine.Object.Instantiate<WorldItem>(this.worldItem, vector, Quaternion.identity);
			Item item = worldItem.PickItemTreasurePool(this.randomItem);
			this.randomItem = UnityEngine.Random.Range(1, 100);
			worldItem.SetItem(item);
			worldItem.transform.SetParent(this.spawns.transform, false);
		}
	}

	private void SpawnBossRoom(int index)
	{
		float scale = RoomGenerator.Instance.GetScale();
		// A single boss counts as one enemy, so its death alone clears the room.
		this.enemyNumber = 1;
		Vector3 position = new Vector3((float)(this.rooms[index].lin * this.constLin) + (float)this.roomArea.size.x / 2f, (float)(this.rooms[index].col * this.constCol) + (float)this.roomArea.size.y / 2f);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.boss, position, Quaternion.identity);
		BossScript component = gameObject.GetComponent<BossScript>();
		float num = component.GetHealth() * scale;
		component.SetHealth(num);
		float lower = component.GetDamageLower() * scale;
		float upper = component.GetDamageUpper() * scale;
		component.SetDamage(lower, upper);
		gameObject.transform.SetParent(this.spawns.transform, false);
		gameObject.GetComponent<DefensiveStats>().OnDeathStatus += this.enemyDefensiveStats_OnDeathStatus;
		RoomGenerator.Instance.SpawnWalls(this.rooms[index]);
	}

	private void enemyDefensiveStats_OnDeathStatus(object sender, DefensiveStats.OnDeathStatusEventArgs e)
	{
		// Every death pays its XP and coins, and only the death that brings the count to exactly
		// zero clears the room.
		this.enemyNumber--;
		XPManager.Instance.AddXp(e.xp);
		XPManager.Instance.AddCoins(e.coins);
		if (this.enemyNumber == 0)
		{
			this.ClearRoom(this.currentRoom);
		}
	}

	private void ClearRoom(int index)
	{
		this.rooms[index].isCleared = true;
		this.roomsCleared++;
		// The whole walls tilemap is wiped, not only this room's tiles.
		this.wallsMap.ClearAllTiles();
		RoomType roomType = this.rooms[index].roomType;
		switch (roomType)
		{
		case RoomType.Regular:
		{
			// A regular room's reward is one medkit, placed on a free cell found the same way as
			// enemy spawns.
			this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
			this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
			Vector3Int position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
			Vector3 vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
			Collider2D collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			while (collider2D != null)
			{
				this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
				this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
				position = new Vector3Int(this.rooms[index].lin * this.constLin + this.randomLin, this.rooms[index].col * this.constCol + this.randomCol);
				vector = this.RoomTiles.CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
				collider2D = Physics2D.OverlapCircle(vector, 0.4f, this.roomTiles);
			}
			WorldItem worldItem = UnityEngine.Object.Instantiate<WorldItem>(this.worldItem, vector, Quaternion.identity);
			worldItem.SetItem(worldItem.GetMedkit());
			this.randomItem = UnityEngine.Random.Range(1, 100);
			worldItem.transform.SetParent(this.spawns.transform, false);
			return;
		}
		case RoomType.Boss:
		{
			this.audioManager.PlaySFX(this.audioManager.bossDed);
			this.audioManager.BackgroundMusic();
			Debug.Log("BOSS DED");
			// The portal appears at the boss room's centre.
			Vector3 portalPosition = new Vector3((float)(this.rooms[index].lin * this.constLin) + (float)this.roomArea.size.x / 2f, (float)(this.rooms[index].col * this.constCol) + (float)this.roomArea.size.y / 2f);
			UnityEngine.Object.Instantiate<GameObject>(this.portal, portalPosition, Quaternion.identity).transform.SetParent(this.spawns.transform, false);
			return;
		}
		case RoomType.Challange:
			// Clearing a challenge room restores the player's stats through PlayerDebuff.
			PlayerDebuff.Instance.RegenStats();
			return;
		default:
			return;
		}
	}
	
	public void ResetAll()
	{
		// The counter returns to its starting value of 1, the same as the field initializer.
		this.roomsCleared = 1;
		// Destroy takes effect at the end of the frame, so the child list does not shift while it
		// is enumerated.
		foreach (object obj in this.spawns.transform)
		{
			Transform transform = (Transform)obj;
			UnityEngine.Object.Destroy(transform.gameObject);
		}
	}

	private void Update()
	{
		// Re-rolled every frame, so a spawn uses the values left by the last Update unless the
		// spawn method draws again.
		this.randomLin = UnityEngine.Random.Range(0, this.roomArea.size.x);
		this.randomCol = UnityEngine.Random.Range(0, this.roomArea.size.y);
		// 5 to 9 enemies, since the maximum is excluded; the item roll is 1 to 99.
		this.randomEnemyNumber = UnityEngine.Random.Range(5, 10);
		this.randomItem = UnityEngine.Random.Range(1, 100);
		this.randomPrice = UnityEngine.Random.Range(100, 140);
	}

	public int GetRoomsCleared()
	{
		return this.roomsCleared;
	}

	/// <summary>
	/// Shared reference to RoomGenerator's list, indexed by the room index carried in room events.
	/// </summary>
	private List<RoomData> rooms;

	private int randomLin;

	private int randomCol;

	private int randomEnemyNumber;

	private int randomItem;

	private int randomPrice;

	private int enemyNumber;

	private int constLin;

	private int constCol;

	/// <summary>
	/// Index into rooms of the room last entered or left.
	/// </summary>
	private int currentRoom;

	private BoundsInt roomArea;

	private int roomsCleared = 1;

	[SerializeField]
	private GameObject roomParent;

	[SerializeField]
	private Tilemap wallsMap;

	/// <summary>
	/// RoomTiles converts cells to world points, while the roomTiles layer mask selects the
	/// colliders that block spawning.
	/// </summary>
	[SerializeField]
	private Tilemap RoomTiles;

	[SerializeField]
	private LayerMask roomTiles;

	[SerializeField]
	private GameObject enemy;

	[SerializeField]
	private GameObject boss;

	/// <summary>
	/// Parent of every spawned enemy, item, shopkeeper and portal.
	/// </summary>
	[SerializeField]
	private GameObject spawns;

	[SerializeField]
	private WorldItem worldItem;

	[SerializeField]
	private GameObject portal;

	[SerializeField]
	private GameObject shopKeeper;

	private AudioManager audioManager;

	private SaveSerial saveGame;

	/// <summary>
	/// Set in Awake.
	/// </summary>
	public static SpawnInRoom Instance { get; private set; }
}
