/*
 * Runs a hero that throws a spear or fires an arrow at the monster assigned to it, with state
 * shared through idleHeroGameManager.Instance. Update calls TryAttack every frame. When a target
 * is set, the cooldown is over, the camera is at the fight position and no shot is pending, Attack
 * queues shotSpear after a random delay, and shotSpear starts the throw animation. startShotSpear
 * spawns the pooled projectile and aims it at a random body point on the monster. finishShot
 * clears the pending flag and the target so a new attack can start, and Damage leads through
 * deadStart and deadOut to despawning.
 */
using BehaviorDesigner.Runtime.Tactical; using DarkTonic.CoreGameKit; using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical;

public class idleHuntHeroController : MonoBehaviour, IAttackAgent
{
	/// <summary>
	/// Holds the hero's type and life; MaxLife and currLife are reloaded from the manager in Start
	/// and OnEnable.
	/// </summary>
	public idleHeroGameManager.heroAttrib attrib;

	public GameObject bullet;

	public float attackDistance;

	public float attackAngle;

	private float lastAttackTime;

	/// <summary>
	/// Last chosen aim point; it keeps its old value when the target has no hit positions.
	/// </summary>
	public Vector3 hitPointPos;

	public GameObject spearPrefab;

	public GameObject arrowPrefab;

	public GameObject rabbitSpearPrefab;

	public Transform currSpear;

	public Animator heroAnimatior;

	public Transform shotPos;

	public GameObject handSpear;

	public float currShotSpeed;

	public int heroLevel;

	public GameObject shieldBack;

	public GameObject shieldHand;

	/// <summary>
	/// Local position that stopNavFunc snaps the hero back to on each enable.
	/// </summary>
	public Vector3 oriLocalPostion;

	/// <summary>
	/// Assigned from outside; finishShot clears it, which stops TryAttack until a new target is
	/// set.
	/// </summary>
	public GameObject currHeroAtkMonster;

	public int belongedToAreaID;

	/// <summary>
	/// Set by Attack and cleared by finishShot or runStop, so each hero has at most one throw
	/// pending.
	/// </summary>
	public bool isHeroStartShot;

	public Renderer _renderer;

	private MaterialPropertyBlock _propBlock;

	/// <summary>
	/// Left empty; applying it in finishNoPutEffect removes the red override.
	/// </summary>
	private MaterialPropertyBlock _Ori_propBlock;

	public float repeatAttackDelay = 0.5f;

	private void Awake()
	{
		// With the default 0.5 delay this gives -0.5 + 0.5 = 0, so CanAttack passes once Time.time
		// is above zero.
		lastAttackTime = -repeatAttackDelay;
		_propBlock = new MaterialPropertyBlock();
		_Ori_propBlock = new MaterialPropertyBlock();
	}

	private void Start()
	{
		heroAnimatior = GetComponent<Animator>();
		attrib.MaxLife = idleHeroGameManager.Instance.heroMaxLifeNum;
	}

	public float AttackDistance()
	{
		return attackDistance;
	}

	public void showNoPutEffect()
	{
		// Reading the current block first keeps other per-renderer overrides and only replaces
		// _Color.
		_renderer.GetPropertyBlock(_propBlock);
		_propBlock.SetColor("_Color", Color.red);
		_renderer.SetPropertyBlock(_propBlock);
	}

	public void finishNoPutEffect()
	{
		_renderer.SetPropertyBlock(_Ori_propBlock);
	}

	public bool TryAttack()
	{
		if (currHeroAtkMonster != null && CanAttack() && idleHeroGameManager.Instance.isCameraToFightPos && !isHeroStartShot)
		{
			Attack(currHeroAtkMonster.transform.position);
			return true;
		}
		return false;
	}

	public bool CanAttack()
	{
		// Strict comparison: after an attack at 10.0 with delay 0.5, the next attack is allowed
		// only once Time.time is past 10.5.
		return lastAttackTime + repeatAttackDelay < Time.time;
	}

	private void OnDisable()
	{
		CancelInvoke();
		// The agent is switched back on here, and OnEnable switches it off again through
		// stopNavFunc, so each spawn repeats the same sequence.
		GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
	}

	private void OnEnable()
	{
		attrib.MaxLife = idleHeroGameManager.Instance.heroMaxLifeNum;
		attrib.currLife = idleHeroGameManager.Instance.heroMaxLifeNum;
		// The agent is disabled 0.02 s after enabling, and then the hero is placed at
		// oriLocalPostion.
		Invoke("stopNavFunc", 0.02f);
		if (shieldBack != null && !shieldBack.activeSelf)
		{
			shieldBack.SetActive(value: true);
		}
		if (shieldHand != null && shieldHand.activeSelf)
		{
			shieldHand.SetActive(value: false);
		}
	}

	public void stopNavFunc()
	{
		GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
		base.transform.localPosition = oriLocalPostion;
	}

	private void Update()
	{
		TryAttack();
	}

	public float AttackAngle()
	{
		return attackAngle;
	}

	public void Attack(Vector3 targetPosition)
	{
		lastAttackTime = Time.time;
		// The shield moves from the back to the hand for the throw; finishShot and OnEnable
		// reverse this.
		if (shieldBack != null && shieldBack.activeSelf)
		{
			shieldBack.SetActive(value: false);
		}
		if (shieldHand != null && !shieldHand.activeSelf)
		{
			shieldHand.SetActive(value: true);
		}
		float time = Random.Range(0f, 0.5f);
		// Cancelling first keeps only one shotSpear queued, with a delay between 0 and 0.5 s.
		CancelInvoke("shotSpear");
		Invoke("shotSpear", time);
		isHeroStartShot = true;
	}

	public void Damage(float amount)
	{
		// Life is clamped at zero, e.g. 30 life and 50 damage gives 0, which calls deadStart;
		// later hits at zero call it again.
		attrib.currLife = Mathf.Max(attrib.currLife - amount, 0f);
		if (attrib.currLife == 0f)
		{
			deadStart();
		}
		idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
	}

	public void victoryStart()
	{
		finishShot();
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: false);
		heroAnimatior.SetBool("victory", value: true);
	}

	public void victoryStop()
	{
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: false);
		heroAnimatior.SetBool("victory", value: false);
	}

	public void runStart()
	{
		heroAnimatior.SetBool("victory", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: true);
	}

	public void runStop()
	{
		isHeroStartShot = false;
		heroAnimatior.SetBool("victory", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: false);
	}

	public void deadStart()
	{
		heroAnimatior.SetBool("victory", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: false);
		heroAnimatior.Play("die2");
		// Cancelling first leaves one deadOut pending, 1.5 s after the latest call.
		CancelInvoke("deadOut");
		Invoke("deadOut", 1.5f);
		// Removing the hero from the list lets judgeAllHeroDeath count only the heroes that are
		// still alive.
		if (idleHeroGameManager.Instance.currHeroList.Contains(base.gameObject.GetComponent<idleHuntHeroController>()))
		{
			idleHeroGameManager.Instance.currHeroList.Remove(base.gameObject.GetComponent<idleHuntHeroController>());
		}
	}

	public void deadOut()
	{
		// The loss result is shown only if no hero remains; the hero is returned to the pool in
		// either case.
		if (idleHeroGameManager.Instance.judgeAllHeroDeath())
		{
			idleHeroGameManager.Instance.showLevelResult(isWin: false);
		}
		PoolBoss.Despawn(base.transform);
	}

	public void shotSpear()
	{
		// Clearing the flag before setting it again restarts the throw; the projectile itself is
		// spawned in startShotSpear.
		heroAnimatior.SetBool("attackThrow", value: false);
		heroAnimatior.SetBool("forwardRun", value: false);
		heroAnimatior.SetBool("attackThrow", value: true);
	}

	public void startShotSpear()
	{
		// The target may have been cleared by finishShot or a victory between the throw start and
		// this call.
		if (currHeroAtkMonster == null)
		{
			return;
		}
		if (attrib.type == HERO_TYPE.SPEAR)
		{
			currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation);
		}
		else if (attrib.type == HERO_TYPE.BOW || attrib.type == HERO_TYPE.CROSSBOW)
		{
			currSpear = PoolBoss.Spawn(arrowPrefab.transform, shotPos.position, arrowPrefab.transform.rotation);
		}
		// Speed is baseMaxPower in both cases; during fury the shared fury value is also floored
		// at zero.
		if (!idleHeroGameManager.Instance.isFuryStart)
		{
			currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
		}
		else
		{
			currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
			if (idleHeroGameManager.Instance.currentFuryValue < 0f)
			{
				idleHeroGameManager.Instance.currentFuryValue = 0f;
			}
		}
		currSpear.position = shotPos.position;
		currSpear.rotation = shotPos.rotation;
		currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;
		Transform moveToRabbitTra = null;
		// Aims at a random tagged body part; with no parts, moveToRabbitTra stays null and the old
		// hitPointPos is reused.
		if (currHeroAtkMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count > 0)
		{
			int index = Random.Range(0, currHeroAtkMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count);
			hitPointPos = currHeroAtkMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList[index].position;
			moveToRabbitTra = currHeroAtkMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList[index];
		}
		// Damage is currPowerMultiNum × Atk of entry heroLevel - 1 ÷ heroLevel, e.g. 2 × 30 ÷ 3 =
		// 20 at level 3; heroLevel must be at least 1.
		currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos, idleHeroGameManager.Instance.currPowerMultiNum * idleHeroGameManager.Instance.heroArmyConfigs[(int)attrib.type].armyAttribs[heroLevel - 1].Atk / heroLevel, moveToRabbitTra);
		handSpear.SetActive(value: false);
		// Listing the projectile lets the monster code despawn it when a monster is disabled or
		// the last one dies.
		idleHeroGameManager.Instance.spearList.Add(currSpear);
	}

	public void showSpear()
	{
		if (!handSpear.activeSelf)
		{
			handSpear.SetActive(value: true);
		}
	}

	public void finishShot()
	{
		heroAnimatior.SetBool("attackThrow", value: false);
		// Returns the spear to the hand and the shields to the back; the target is cleared so
		// TryAttack waits for a new one.
		handSpear.SetActive(value: true);
		if (shieldBack != null && !shieldBack.activeSelf)
		{
			shieldBack.SetActive(value: true);
		}
		if (shieldHand != null && shieldHand.activeSelf)
		{
			shieldHand.SetActive(value: false);
		}
		isHeroStartShot = false;
		currHeroAtkMonster = null;
	}
}
