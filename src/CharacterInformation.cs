/*
 * Holds a playable character's portraits, menu settings and stats. The name is translated on
 * demand and rendered into a nameTag texture through the scene's TextGenerator. The three stats
 * live in PlayerCharSettings keyed by nameKey and never read below their minimums, and each factor
 * turns a stat into a multiplier.
 */
using UnityEngine;

public class CharacterInformation : MonoBehaviour {
	public Texture2D portrait;
	public Texture2D selectionMenuPortrait;

	public string nameKey;
	public string selectionMenuElement2D;
	public string mainMenuAnimation;

	public int id;

	Translator _translator;

	Translator translator {
		get {
			if (_translator == null) {
				_translator=Languages.GetTranslator("localization");
			}

			return _translator;
		}
	}

	public string name {
		get {
			return translator.Translate(nameKey);
		}
	}

	Texture2D _nameTag;

	public Texture2D nameTag {
		get {
			if (_nameTag == null) {
				GameObject textGenObj = GameObject.FindWithTag("TextGenerator");
				if (textGenObj) {
					TextGenerator textGen = textGenObj.GetComponent<TextGenerator>();

					if (textGen) {
						// The tag is cached only when generation succeeds, so a missing generator
						// is looked up again on the next read.
						_nameTag = textGen.GetText(name);
					}
				}
			}

			return _nameTag;
		}
	}

	public float mainMenuAngle;

	public float speedFactor {
		get {
			// Speed 10 gives 1 + 1 × 0.3333, about 1.33; attack scales the same way and defence by
			// 0.5, so defence 10 gives 1.5.
			return 1.0f + speed / 10.0f * 0.3333f;
		}
	}

	public float attackFactor {
		get {
			return 1.0f + attack / 10.0f * 0.3333f;
		}
	}

	public float defenceFactor {
		get {
			return 1.0f + defence / 10.0f * 0.5f;
		}
	}

	public int minSpeed;

	public int speed {
		get {
			int sp = PlayerCharSettings.GetSpeedFor(nameKey);
			// A stored value below the minimum is written back as the minimum, with a log line,
			// and then returned; attack and defence behave the same way.
			if (sp < minSpeed) {
				speed = minSpeed;
				sp = minSpeed;
			}

			return sp;
		}

		set {
			Debug.Log(this + " Speed set for " + nameKey);
			PlayerCharSettings.SetSpeedFor(nameKey, Mathf.Max(value, minSpeed));
		}
	}


	public int minAttack;

	public int attack {
		get {
			int a = PlayerCharSettings.GetAttackFor(nameKey);
			if (a < minAttack) {
				attack = minAttack;
				a = minAttack;
			}

			return a;
		}

		set {
			Debug.Log(this + "  Attack set for " + nameKey);
			PlayerCharSettings.SetAttackFor(nameKey, Mathf.Max(value, minAttack));
		}
	}


		public int minDefence;


		public int defence {
		get {
			int d = PlayerCharSettings.GetDefenceFor(nameKey);
			if (d < minDefence) {
				defence = minDefence;
				d = minDefence;
			}

			return d;
		}

		set {
			Debug.Log(this + " Defence set for " + nameKey);
			PlayerCharSettings.SetDefenceFor(nameKey, Mathf.Max(value, minDefence));
		}
	}
}
