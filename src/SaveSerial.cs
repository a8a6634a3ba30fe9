/*
 * Saves and loads a run through one binary file under Application.persistentDataPath. SaveGame
 * gathers the level, the player's position, health and mana, XP and coins, the inventory slots by
 * item ID, and every RoomData. It packs them into a GameSaveData graph and serializes it with
 * BinaryFormatter. LoadGame reads the graph back and resets the generator, player stats and XP
 * manager. It then rebuilds the rooms, restores the inventory through ItemDatabase, and only at
 * the end writes saved health and mana. Start loads automatically when the file exists; keypad
 * keys save and load, and DownArrow deletes the file.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using System.Linq;

public class SaveSerial : MonoBehaviour
{
	private AudioManager audioManager;

	private void Start()
	{
		audioManager = FindObjectOfType<AudioManager>();
		// LoadGame catches its own errors; this catch still keeps anything that escapes from
		// breaking Start.
		if (File.Exists(Application.persistentDataPath + "/gamesave.dat")) {
			try
			{
				LoadGame();
			}
			catch (System.Exception e)
			{
				Debug.LogError($"Failed to load game on startup: {e.Message}\n{e.StackTrace}");
			}
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.KeypadDivide))
		{
			SaveGame();
		}
		if (Input.GetKeyDown(KeyCode.KeypadMultiply))
		{
			LoadGame();
		}
		// Only deletes the file; the running game is untouched.
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			ResetGame();
		}
	}

	public static SaveSerial Instance { get; private set; }

	

	public void SaveGame()
	{
		if (audioManager != null) {
			audioManager.PlaySFX(audioManager.loadSound);
		}

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		XPManager xPManager = GameObject.FindGameObjectWithTag("XPManager").GetComponent<XPManager>();

		var instance = InventoryUI.Instance;
		// Paired with the second OpenInventory call once the slots have been read.
		instance.OpenInventory();
		RoomScript room = null;
		// The first collider under the player's position that carries a RoomScript gives the room.
		// With none, the save still goes on and records playerRoomIndex as -1.
		foreach (Collider2D c in Physics2D.OverlapPointAll(player.transform.position))
		{
			room = c.GetComponent<RoomScript>();
			if (room != null)
				break;

		}
		if (room == null) {
			Debug.LogError("Failed to find current room during save!");
		}

		GameSaveData save = new GameSaveData
		{
			currentLevel = RoomGenerator.Instance.GetCurrentLevel(),
			scale = RoomGenerator.Instance.GetScale(),

			PlayerPositionX = player.transform.position.x,
			PlayerPositionY = player.transform.position.y,
			PlayerHealth = player.GetComponent<DefensiveStats>().GetHealth(),
			PlayerMaxHealth = player.GetComponent<DefensiveStats>().GetMaxHealth(),

			PlayerCurrency = xPManager.GetCoins(),
			PlayerLevel = xPManager.GetCurrentLevel(),
			PlayerExp = xPManager.GetCurrentXp(),

			PlayerMana = player.GetComponent<PlayerManaStats>().GetMana(),
			PlayerMaxMana = player.GetComponent<PlayerManaStats>().GetMaxMana(),

			playerRoomIndex = room != null ? room.GetRoomIndex() : -1
		};

		// Save inventory
		var inventoryManager = InventoryManager.Instance;
		if (inventoryManager != null)
		{
			// Without an InventoryManager the default empty InventorySaveData is saved, which the
			// loader reads as a save with no items.
			save.inventorySaveData = new InventorySaveData();
			save.inventorySaveData.selectedWeaponSlot = inventoryManager.GetSelectedWeaponSlot();
			
			// Save active item
			Item activeItem = inventoryManager.GetActiveSlotItem();
			if (activeItem != null)
			{
				save.inventorySaveData.activeSlotItem = new ItemSlotSaveData
				{
					itemID = activeItem.itemID,
					slotIndex = 0 // For active slot
				};
				Debug.Log($"Saved item with ID: {activeItem.itemID} on the slot number {0}");
			}

			// Save armor item
			Item armorItem = inventoryManager.GetArmourSlotItem();
			if (armorItem != null)
			{
				save.inventorySaveData.armorSlotItem = new ItemSlotSaveData
				{
					itemID = armorItem.itemID,
					slotIndex = 0 // For armor slot
				};
				Debug.Log($"Saved item with ID: {armorItem.itemID} on the slot number {0}");
			}

			// Save artifact item
			Item artifactItem = inventoryManager.GetArtefactSlotItem();
			if (artifactItem != null)
			{
				save.inventorySaveData.artifactSlotItem = new ItemSlotSaveData
				{
					itemID = artifactItem.itemID,
					slotIndex = 0 // For artifact slot
				};
				Debug.Log($"Saved item with ID: {artifactItem.itemID} on the slot number {0}");
			}

			// Save inventory slot items
			Item[] inventoryItems = inventoryManager.GetInventorySlotsItem();
			// Only filled slots are written, each with its array index, so slots [A, null, B]
			// become (A, 0) and (B, 2), and the loader puts them back in the same places.
			for (int i = 0; i < inventoryItems.Length; i++)
			{
				if (inventoryItems[i] != null)
				{
					save.inventorySaveData.inventorySlotItems.Add(new ItemSlotSaveData
					{
						itemID = inventoryItems[i].itemID,
						slotIndex = i
					});
					Debug.Log($"Saved item with ID: {inventoryItems[i].itemID} on the slot number {i}");
				}
			}

			// Save weapon slot items
			Item[] weaponItems = inventoryManager.GetWeaponSlotsItem();
			for (int i = 0; i < weaponItems.Length; i++)
			{
				if (weaponItems[i] != null)
				{
					save.inventorySaveData.weaponSlotItems.Add(new ItemSlotSaveData
					{
						itemID = weaponItems[i].itemID,
						slotIndex = i
					});
					Debug.Log($"Saved item with ID: {weaponItems[i].itemID} on the slot number {i}");
				}
			}

			// Save shop slot items
			Item[] shopItems = inventoryManager.GetShopSlotsItem();
			for (int i = 0; i < shopItems.Length; i++)
			{
				if (shopItems[i] != null)
				{
					save.inventorySaveData.shopSlotItems.Add(new ItemSlotSaveData
					{
						itemID = shopItems[i].itemID,
						slotIndex = i
					});
					Debug.Log($"Saved item with ID: {shopItems[i].itemID} on the slot number {i}");
				}
			}
		}
		instance.OpenInventory();


		foreach (RoomData d in RoomGenerator.Instance.getRoomData())
		{
			SaveableRoomData data = new SaveableRoomData
			{
				roomType = d.roomType,
				connections = new List<Room>(d.d), // Make a copy of the connections
				index = d.index,
				spawnDist = d.spawnDist,
				lin = d.lin,
				col = d.col,
				shadow = d.shadow,
				isCleared = d.isCleared,
				interiorIndex = d.roomInteriorIndex
			};
			save.rooms.Add(data);
			Debug.Log($"Saved room {d.index} at position ({d.lin}, {d.col}) with type {d.roomType}");
		}

		BinaryFormatter formatter = new BinaryFormatter();
		string path = Application.persistentDataPath + "/gamesave.dat";
		// FileMode.Create overwrites any earlier save.
		FileStream stream = new FileStream(path, FileMode.Create);
		// The whole object graph is written, nested lists and Room objects included, so every type
		// it reaches must be serializable.
		formatter.Serialize(stream, save);
		stream.Close();

		Debug.Log($"Game saved at: {path}");
	}

	/// <summary>
	/// Returns true only when everything was applied. It returns false for a missing file, a
	/// missing player or XPManager, data that doesn't deserialize, a missing InventoryManager or an
	/// inventory error.
	/// </summary>
	public bool LoadGame()
	{
		string path = Application.persistentDataPath + "/gamesave.dat";
		if (File.Exists(path))
		{
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// Closed however the load ends: an early return or a failed read.
				using FileStream stream = new FileStream(path, FileMode.Open);
				
				// Find the player and XPManager
				GameObject player = GameObject.FindGameObjectWithTag("Player");
				if (player == null)
				{
					Debug.LogError("Failed to find player object!");
					return false;
				}
				
				// The null-conditional turns a missing tagged object into null, so the check below
				// returns false instead of throwing.
				XPManager xPManager = GameObject.FindGameObjectWithTag("XPManager")?.GetComponent<XPManager>();
				if (xPManager == null)
				{
					Debug.LogError("Failed to find XPManager!");
					return false;
				}

				Debug.Log("Starting game deserialization...");
				
				// The as cast yields null when the file holds another type, which the next check
				// handles.
				GameSaveData save = formatter.Deserialize(stream) as GameSaveData;
				stream.Close();

				if (save == null)
				{
					Debug.LogError("Save data could not be deserialized!");
					return false;
				}

				Debug.Log("Successfully deserialized save data, starting to apply it...");

				// Everything is reset before any saved value is applied, so old rooms, levels and
				// coins cannot mix with the loaded ones.
				RoomGenerator.Instance.Clear();
				player.GetComponent<PlayerManaStats>()?.ResetManaStat();
				player.GetComponent<DefensiveStats>()?.ResetHealthStats();
				xPManager.ResetLevelAndCoins();
				List<RoomData> roomData = new List<RoomData>();
				player.transform.position = new Vector2(save.PlayerPositionX, save.PlayerPositionY);

				// XP and currency (these are handled by XPManager)
				xPManager.SetCoins(save.PlayerCurrency);
				xPManager.SetCurrentLevel(save.PlayerLevel);
				xPManager.SetCurrentXp(save.PlayerExp);

				// Room Generator
				foreach (SaveableRoomData s in save.rooms)
				{
					RoomData data = new RoomData
					{
						roomType = s.roomType,
						d = new List<Room>(s.connections),
						index = s.index,
						spawnDist = s.spawnDist,
						lin = s.lin,
						col = s.col,
						shadow = s.shadow,
						isCleared = s.isCleared,
						roomInteriorIndex = s.interiorIndex
					};
					roomData.Add(data);
				}

				// The generator gets the room list, level and scale before the rooms are rebuilt
				// from that same list.
				RoomGenerator.Instance.setRoomData(roomData);
				RoomGenerator.Instance.SetLevelSave(save.currentLevel, save.scale);
				RegenerateMapFromSaveData(roomData, save.playerRoomIndex);

				// Inventory
				if (save.inventorySaveData != null)
				{
					try
					{
						Debug.Log("Starting to load inventory data...");
						var inventoryManager = InventoryManager.Instance;
						if (inventoryManager == null)
						{
							Debug.LogError("Failed to find InventoryManager instance!");
							return false;
						}

						// The worn equipment gives its stats back, as unequipping does, before the slots
						// are cleared.
						if (inventoryManager.GetArmourSlotItem() != null)
						{
							inventoryManager.SetArmorStats(inventoryManager.GetArmourSlotItem(), -1);
						}
						if (inventoryManager.GetArtefactSlotItem() != null)
						{
							inventoryManager.SetArtifactStats(inventoryManager.GetArtefactSlotItem(), -1);
						}

						// Clear all slots before loading
						inventoryManager.ClearAllSlots();

						// Load active item
						if (save.inventorySaveData.activeSlotItem != null && !string.IsNullOrEmpty(save.inventorySaveData.activeSlotItem.itemID))
						{
							Item activeItem = ItemDatabase.Instance.GetItemByID(save.inventorySaveData.activeSlotItem.itemID);
							if (activeItem != null)
							{
								// Get the active slot
								InventorySlot activeSlot = inventoryManager.GetActiveSlot();
								inventoryManager.AddItemToSpecificSlot(activeItem, activeSlot);
								Debug.Log($"Loaded active item: {activeItem.itemID}");
							}
							else
							{
								Debug.LogWarning($"Could not find item with ID: {save.inventorySaveData.activeSlotItem.itemID} for active slot");
							}
						}

						// Load armor item
						if (save.inventorySaveData.armorSlotItem != null && !string.IsNullOrEmpty(save.inventorySaveData.armorSlotItem.itemID))
						{
							Item armorItem = ItemDatabase.Instance.GetItemByID(save.inventorySaveData.armorSlotItem.itemID);
							if (armorItem != null)
							{
								// Get the armor slot
								InventorySlot armorSlot = inventoryManager.GetArmourSlot();
								inventoryManager.AddItemToSpecificSlot(armorItem, armorSlot);
								// Armor and artifact stats are added back with 1, mirroring the -1
								// above; items in other slots get no stat call.
								inventoryManager.SetArmorStats(armorItem, 1);
								Debug.Log($"Loaded armor item: {armorItem.itemID}");
							}
							else
							{
								Debug.LogWarning($"Could not find item with ID: {save.inventorySaveData.armorSlotItem.itemID} for armor slot");
							}
						}

						// Load artifact item
						if (save.inventorySaveData.artifactSlotItem != null && !string.IsNullOrEmpty(save.inventorySaveData.artifactSlotItem.itemID))
						{
							Item artifactItem = ItemDatabase.Instance.GetItemByID(save.inventorySaveData.artifactSlotItem.itemID);
							if (artifactItem != null)
							{
								// Get the artifact slot
								InventorySlot artifactSlot = inventoryManager.GetArtefactSlot();
								inventoryManager.AddItemToSpecificSlot(artifactItem, artifactSlot);
								inventoryManager.SetArtifactStats(artifactItem, 1);
							}
						}


						// Load inventory slot items
						foreach (var slotData in save.inventorySaveData.inventorySlotItems)
						{
							Item item = ItemDatabase.Instance.GetItemByID(slotData.itemID);
							if (item != null)
							{
								// Get the inventory slot at the specific index
								InventorySlot inventorySlot = inventoryManager.GetInventorySlot(slotData.slotIndex);
								if (inventorySlot != null)
								{
									inventoryManager.AddItemToSpecificSlot(item, inventorySlot);
								}
							}
						}

						// Load weapon slot items
						foreach (var slotData in save.inventorySaveData.weaponSlotItems)
						{
							Item item = ItemDatabase.Instance.GetItemByID(slotData.itemID);
							if (item != null)
							{
								// Get the weapon slot at the specific index
								InventorySlot weaponSlot = inventoryManager.GetWeaponSlot(slotData.slotIndex);
								if (weaponSlot != null)
								{
									inventoryManager.AddItemToSpecificSlot(item, weaponSlot);
								}
							}
						}

						// The saved weapon is selected as scrolling selects it, so Weapon and its ability follow.
						inventoryManager.SelectWeaponSlot(save.inventorySaveData.selectedWeaponSlot);

						// Load shop slot items
						foreach (var slotData in save.inventorySaveData.shopSlotItems)
						{
							Item item = ItemDatabase.Instance.GetItemByID(slotData.itemID);
							if (item != null)
							{
								// Get the shop slot at the specific index
								InventorySlot shopSlot = inventoryManager.GetShopSlot(slotData.slotIndex);
								if (shopSlot != null)
								{
									inventoryManager.AddItemToSpecificSlot(item, shopSlot);
								}
							}
						}
						Debug.Log("Successfully loaded inventory data");
					}
					catch (System.Exception e)
					{
						Debug.LogError($"Error loading inventory data: {e.Message}\n{e.StackTrace}");
						return false;
					}
				}
				else
				{
					Debug.LogWarning("No inventory data found in save file");
				}

				// Health and mana are set after the equipment, whose share the saved maxima hold.
				// Player health
				player.GetComponent<DefensiveStats>().SetMaxHeathSave(save.PlayerMaxHealth);
				// SetMaxHeathSave raises no event, and SetHealthSave does. Setting the maximum
				// first means the health bar sees both new values.
				player.GetComponent<DefensiveStats>().SetHealthSave(save.PlayerHealth);

				// Player Mana
				player.GetComponent<PlayerManaStats>().SetMaxManaSave(save.PlayerMaxMana);
				player.GetComponent<PlayerManaStats>().SetManaSave(save.PlayerMana);

				Debug.Log("Game loaded successfully!");
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogError($"Failed to load game: {e.Message}\n{e.StackTrace}");
				return false;
			}
		}
		else
		{
			Debug.Log($"No save file found at: {path}");
			return false;
		}
	}

	// Helper method to regenerate the map from save data
	private void RegenerateMapFromSaveData(List<RoomData> roomData, int playerRoomIndex)
	{
		Debug.Log($"Starting to regenerate {roomData.Count} rooms from save data...");
		
		if (RoomGenerator.Instance == null)
		{
			Debug.LogError("RoomGenerator instance is null!");
			return;
		}

		// LoadGame has cleared the old map already; roomData is now the generator's own list, which
		// another Clear would empty.

		// Create a dictionary to store rooms by their indices for easy lookup
		Dictionary<int, RoomData> roomDataDict = new Dictionary<int, RoomData>();

		// First pass: Create all rooms and store them in the dictionary
		foreach (var room in roomData)
		{
			Debug.Log($"Regenerating room {room.index} at position ({room.lin}, {room.col})");
			// With duplicate indices the later room replaces the earlier one in the map, though
			// both are regenerated.
			roomDataDict[room.index] = room;
			RoomGenerator.Instance.RegenerateRoomFromSave(room);
		}

		// Second pass: Verify connections
		foreach (var room in roomData)
		{
			foreach (var connection in room.d)
			{
				if (roomDataDict.ContainsKey(connection.index))
				{
					var connectedRoom = roomDataDict[connection.index];
					// Verify that the connection is bidirectional
					if (!connectedRoom.d.Any(r => r.index == room.index))
					{
						Debug.LogWarning($"Found one-way connection between rooms {room.index} and {connection.index}");
					}
				}
				else
				{
					Debug.LogWarning($"Room {room.index} has connection to non-existent room {connection.index}");
				}
			}
		}

		// Third pass: Check the player's current room
		if (playerRoomIndex >= 0 && roomDataDict.ContainsKey(playerRoomIndex))
		{
			Debug.Log($"Player's current room index: {playerRoomIndex}");
		}
		else
		{
			Debug.LogWarning($"Invalid player room index: {playerRoomIndex}");
		}

		SpawnInRoom.Instance.ListenToRooms();
		Debug.Log("Finished regenerating rooms from save data");
	}
	public void ResetGame()
	{
		// Only the file is removed; nothing already loaded is reset.
		if (File.Exists(Application.persistentDataPath + "/gamesave.dat"))
		{
			File.Delete(Application.persistentDataPath + "/gamesave.dat");
		}
	}
}

/// <summary>
/// Root of the saved graph; the attribute lets BinaryFormatter write it, and every type it
/// references must be serializable as well.
/// </summary>
[System.Serializable]
public class GameSaveData
{
	public int currentLevel;
	public float scale;
	/// <summary>
	/// -1 when no room was found under the player at save time.
	/// </summary>
	public int playerRoomIndex;



	//Player
	public float PlayerPositionX, PlayerPositionY;
	public float PlayerHealth, PlayerMaxHealth;
	public int PlayerCurrency, PlayerLevel;
	public float PlayerExp;

	public float PlayerMana, PlayerMaxMana;

	
	//RoomGenerator
	public List<SaveableRoomData> rooms = new List<SaveableRoomData>();
	

	//Inventory
	public InventorySaveData inventorySaveData = new InventorySaveData();
}

// New class to store inventory data
[System.Serializable]
public class InventorySaveData
{
	/// <summary>
	/// Stays null when the slot was empty at save time, which the loader checks before reading
	/// itemID.
	/// </summary>
	public ItemSlotSaveData activeSlotItem;
	public ItemSlotSaveData armorSlotItem;
	public ItemSlotSaveData artifactSlotItem;
	public List<ItemSlotSaveData> inventorySlotItems = new List<ItemSlotSaveData>();
	public List<ItemSlotSaveData> weaponSlotItems = new List<ItemSlotSaveData>();
	public List<ItemSlotSaveData> shopSlotItems = new List<ItemSlotSaveData>();
	public int selectedWeaponSlot;
}

// New class to store item slot data
[System.Serializable]
public class ItemSlotSaveData
{
	public string itemID;
	/// <summary>
	/// 0 for the single active, armor and artifact slots; the array position for list slots.
	/// </summary>
	public int slotIndex;
}

[System.Serializable]
public class SaveableRoomData
{
	// Basic room data from RoomGenerator
	public RoomType roomType;
	/// <summary>
	/// Copied from RoomData.d on save and copied back into a new list on load.
	/// </summary>
	public List<Room> connections = new List<Room>();
	public int index;
	public int interiorIndex;
	public int spawnDist;
	public int lin;
	public int col;
	public bool shadow;
	public bool isCleared;
}
