using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace IceEngine.Utils {
	public static class CommonUtil {
		public static void SetActiveRecursively(GameObject go, bool value) {
			go.SetActiveRecursively(value);
		}

		/// <summary>Sets the object's own active flag, its children keep theirs.</summary>
		public static void SetActiveSelf(this GameObject go, bool value) {
			go.SetActive(value);
		}

		public static bool GetActive(GameObject go) {
			return go.activeSelf;
		}

		public static void SetActiveChildren(this GameObject go, bool value) {
			foreach (Transform child in go.transform) {
				child.gameObject.SetActive(value);
			}
		}

		public static bool EqualsRGB(this Color a, Color b) {
			return a.r == b.r && a.g == b.g && a.b == b.b;
		}

		/// <summary>min inclusive, max exclusive.</summary>
		public static int RandomRange(int min, int max) {
			return UnityEngine.Random.Range(min, max);
		}
	}

	/// <summary>Pools of objects by key; Get gives the default value when a pool is empty.</summary>
	public static class SafeObjPool<T> {
		private static readonly Dictionary<int, Queue<T>> pools = new Dictionary<int, Queue<T>>();
		private static readonly Dictionary<int, int> capacities = new Dictionary<int, int>();
		private static readonly Dictionary<int, bool> growable = new Dictionary<int, bool>();

		/// <summary>Starts the key's pool empty; unless canGrow, Add keeps at most capacity objects.</summary>
		public static void Init(int key, int capacity, bool canGrow) {
			pools[key] = new Queue<T>(capacity);
			capacities[key] = capacity;
			growable[key] = canGrow;
		}

		public static void Add(int key, T obj) {
			if (growable[key] || pools[key].Count < capacities[key]) {
				pools[key].Enqueue(obj);
			}
		}

		public static T Get(int key) {
			var pool = pools[key];
			return pool.Count > 0 ? pool.Dequeue() : default(T);
		}
	}

	public static class PhysicsUtil {
		/// <summary>Pushes every active rigidbody within radius away from position, lifted by upwardsModifier.</summary>
		public static void AddExpoForce(Vector3 position, float force, float radius, float upwardsModifier, ForceMode mode) {
			foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody))) {
				body.AddExplosionForce(force, position, radius, upwardsModifier, mode);
			}
		}
	}

	/// <summary>AES (CBC, PKCS7): the key is the SHA-256 of key, the IV the MD5 of iv; the cipher text is base64.</summary>
	public static class Encryption {
		public static string Encrypt(string text, string key, string iv) {
			using (var aes = Create(key, iv)) {
				byte[] data = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
			}
		}

		public static string Decrypt(string text, string key, string iv) {
			using (var aes = Create(key, iv)) {
				byte[] data = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
			}
		}

		private static Aes Create(string key, string iv) {
			var aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(iv));
			return aes;
		}
	}
}

namespace IceEngine.Extensions {
	public static class TransformExtensions {
		/// <summary>Sets the world y.</summary>
		public static void SetY(this Transform trans, float y) {
			Vector3 pos = trans.position;
			pos.y = y;
			trans.position = pos;
		}
	}
}

namespace IceEngine {
	/// <summary>JSON text to ArrayList, Hashtable, string, double, bool or null; LitJson parses.</summary>
	public static class MiniJSON {
		public static object jsonDecode(string json) {
			return ToPlain(JsonMapper.ToObject(json));
		}

		private static object ToPlain(JsonData data) {
			if (data == null) {
				return null;
			}
			if (data.IsArray) {
				var list = new ArrayList();
				foreach (JsonData item in (IList)data) {
					list.Add(ToPlain(item));
				}
				return list;
			}
			if (data.IsObject) {
				var table = new Hashtable();
				foreach (string key in data.Keys) {
					table[key] = ToPlain(data[key]);
				}
				return table;
			}
			if (data.IsString) {
				return (string)data;
			}
			if (data.IsBoolean) {
				return (bool)data;
			}
			return data.IsInt ? (int)data : data.IsLong ? (long)data : (double)data;
		}
	}
}
