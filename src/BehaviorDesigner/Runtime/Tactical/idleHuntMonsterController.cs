/*
 * Controls a hunted animal that runs on a NavMeshAgent toward the barrier, takes hits from hero
 * projectiles, can be stunned and goes back to the PoolBoss pool after death. Awake caches the
 * agent, speed and scale. Start builds the body hit list that heroes aim at and captures the
 * original property block and acceleration. OnEnable resets health and the bar, and
 * startMoveToBarrior sets the destination that dizzyEnd later resumes. Damage feeds the shared
 * fury gauge and calls dead at zero, dead may end the level as a win, and OnDisable undoes stun,
 * boss and projectile state so a pooled copy starts fresh.
 */
using BehaviorDesigner.Runtime.Tactical; using DarkTonic.CoreGameKit; using EnergyBarToolkit; using System.Collections.Generic; using TMPro; using UnityEngine; using UnityEngine.AI;
namespace BehaviorDesigner.Runtime.Tactical;

public class idleHuntMonsterController : MonoBehaviour, IDamageable
{
	public ENEMY_TYPE enemyType;

	public Animator animator;

	/// <summary>
	/// Health starts here on every enable and ResetHealth, and the bar shows currentHealth /
	/// startHealth.
	/// </summary>
	public float startHealth = 1000000f;

	public float baseAttkNum;

	public float baseDizzyTime;

	public bool isDizzy;

	public bool isDamaged;

	public bool isBoss;

	public float currentHealth;

	public Rigidbody[] bodyParts;

	/// <summary>
	/// Filled in Start; the hero picks a random entry as its aim point.
	/// </summary>
	public List<Transform> bodyHitPosList;

	public NavMeshAgent navMeshAgent;

	public GameObject boosCrown;

	public GameObject dizzyEffect;

	public Vector3 oriScale;

	/// <summary>
	/// Captured in Awake and restored in OnDisable.
	/// </summary>
	public float oriSpeed;

	/// <summary>
	/// Captured in Start; dizzyStart raises acceleration to 1000, and dizzyEnd and OnDisable put
	/// this value back.
	/// </summary>
	public float oriAccelration;

	public Renderer _renderer;

	private MaterialPropertyBlock _propBlock;

	private MaterialPropertyBlock _Ori_propBlock;

	public GameObject currAtkHero;

	/// <summary>
	/// Set by startMoveToBarrior; dizzyEnd sends the agent back toward it.
	/// </summary>
	public Vector3 currDestinationPos;

	public Vector3 oriBurnPos;

	private float lerpT;

	public List<float> rabbitRunDistList;

	public Dictionary<float, idleHuntHeroController> rabbitRunDistDic;

	private void Awake()
	{
		currentHealth = startHealth;
		oriScale = base.transform.localScale;
		navMeshAgent = GetComponent<NavMeshAgent>();
		oriSpeed = navMeshAgent.speed;
		animator = GetComponent<Animator>();
		_propBlock = new MaterialPropertyBlock();
		_Ori_propBlock = new MaterialPropertyBlock();
	}

	private void OnEnable()
	{
		currentHealth = startHealth;
		// The bar, CG offset and run animation are reset only if the spawner has already created
		// its bar instance.
		if (GetComponent<EnergyBarSpawnerUGUI>() != null && GetComponent<EnergyBarSpawnerUGUI>().instance != null)
		{
			GetComponent<EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;
			switch (enemyType)
			{
			case ENEMY_TYPE.BOAR:
			case ENEMY_TYPE.BOAR_2:
				// Each of these types gets a fixed local height for its CG child; other types are
				// left unchanged.
				base.transform.Find("Boar/CG").localPosition = new Vector3(0f, 0.8091245f, 0f);
				break;
			case ENEMY_TYPE.TIGER:
			case ENEMY_TYPE.TIGER_2:
				base.transform.Find("TigerCasual/CG").localPosition = new Vector3(0f, 0.8549313f, 0f);
				break;
			}
			runStart();
		}
	}

	private void OnDisable()
	{
		base.transform.localScale = oriScale;
		boosCrown.SetActive(value: false);
		lerpT = 0f;
		if (navMeshAgent != null)
		{
			navMeshAgent.speed = oriSpeed;
		}
		dizzyEffect.SetActive(value: false);
		// If a stun is still active at disable, a living animal's agent is stopped.
		if (isDizzy)
		{
			dizzyEffect.SetActive(value: false);
			if (currentHealth > 0f && navMeshAgent != null)
			{
				navMeshAgent.isStopped = true;
			}
		}
		if (isDamaged)
		{
			isDamaged = false;
		}
		// 1000 is the value dizzyStart sets, so acceleration is restored only when a stun left it
		// raised.
		if (navMeshAgent.acceleration == 1000f)
		{
			navMeshAgent.acceleration = oriAccelration;
		}
		// Cancels any pending dizzyEnd and deadOut so a reused copy gets no stale calls.
		CancelInvoke();
		currAtkHero = null;
		isBoss = false;
		// Projectiles stuck under this animal are unparented, returned to the pool and removed
		// from spearList, but only if they are listed there.
		Bullets[] stuckBullets = GetComponentsInChildren<Bullets>();
		for (int i = 0; i < stuckBullets.Length; i++)
		{
			if (idleHeroGameManager.Instance.spearList.Contains(stuckBullets[i].transform))
			{
				stuckBullets[i].transform.SetParent(null);
				PoolBoss.Despawn(stuckBullets[i].transform);
				idleHeroGameManager.Instance.spearList.Remove(stuckBullets[i].transform);
			}
		}
		runstop();
	}

	public void startMoveToBarrior()
	{
		// Keeps its own x and takes the y and z of mapCenter, e.g. an animal at x = 4 heads to (4,
		// center.y, center.z).
		currDestinationPos = new Vector3(base.transform.position.x, idleHeroGameManager.Instance.mapCenter.position.y, idleHeroGameManager.Instance.mapCenter.position.z);
		if (navMeshAgent != null && base.gameObject.activeSelf)
		{
			// A pooled animal may come back with the stop from its death or stun.
			navMeshAgent.isStopped = false;
			navMeshAgent.SetDestination(currDestinationPos);
		}
	}

	private void Start()
	{
		bodyParts = GetComponentsInChildren<Rigidbody>();
		bodyHitPosList = new List<Transform>();
		for (int i = 0; i < bodyParts.Length; i++)
		{
			// Only rigidbodies tagged as body or head become aim points.
			if (bodyParts[i].gameObject.tag == "animalsBody" || bodyParts[i].gameObject.tag == "animalsHead")
			{
				bodyHitPosList.Add(bodyParts[i].gameObject.transform);
			}
		}
		// This block becomes the baseline that dizzyEnd and damageEffectIntervalEnd restore.
		_renderer.GetPropertyBlock(_Ori_propBlock);
		oriAccelration = navMeshAgent.acceleration;
		rabbitRunDistDic = new Dictionary<float, idleHuntHeroController>();
		rabbitRunDistList = new List<float>();
	}

	private void Update()
	{
	}

	public void bearChangeDir()
	{
	}

	public void findAtkHero()
	{
		// Shows the scratch effect and a lost result without checking health.
		idleHeroGameManager.Instance.uiController.showScrach();
		idleHeroGameManager.Instance.showLevelResult(isWin: false);
	}

	private void OnTriggerEnter(Collider c)
	{
		// Touching a wall brick only starts the attack animation; the loss comes from attackHero.
		if (c.tag == "wallBrick")
		{
			attackStart();
		}
	}

	public void dizzyStart()
	{
		// Cancelling first means a new stun restarts the timer instead of stacking.
		CancelInvoke("dizzyEnd");
		animator.SetBool("isRunning", value: false);
		animator.SetBool("isWalking", value: false);
		animator.SetBool("isAttacking", value: false);
		if (GetComponent<NavMeshAgent>().hasPath)
		{
			GetComponent<NavMeshAgent>().ResetPath();
			GetComponent<NavMeshAgent>().isStopped = true;
		}
		dizzyEffect.SetActive(value: true);
		isDizzy = true;
		// Each dizzyLevel adds 2 %, e.g. baseDizzyTime 2 at level 5 gives 2 × 1100 / 1000 = 2.2 s.
		float time = baseDizzyTime * (1000f + idleHeroGameManager.Instance.gameStutasData.gameData.dizzyLevel * 20f) / 1000f;
		Invoke("dizzyEnd", time);
		navMeshAgent.acceleration = 1000f;
	}

	public void dizzyEnd()
	{
		CancelInvoke("dizzyEnd");
		dizzyEffect.SetActive(value: false);
		isDizzy = false;
		// An animal killed while stunned stays dead.
		if (currentHealth > 0f && navMeshAgent != null)
		{
			runStart();
			navMeshAgent.isStopped = false;
			navMeshAgent.SetDestination(currDestinationPos);
		}
		_renderer.SetPropertyBlock(_Ori_propBlock);
		navMeshAgent.acceleration = oriAccelration;
	}

	public void damageEffectIntervalEnd()
	{
		isDamaged = false;
		_renderer.SetPropertyBlock(_Ori_propBlock);
	}

	public void runstop()
	{
		animator.SetBool("isRunning", value: false);
		animator.SetBool("isWalking", value: false);
		animator.SetBool("isAttacking", value: false);
		animator.SetBool("isDead", value: false);
	}

	public void runStart()
	{
		animator.SetBool("isRunning", value: true);
		animator.SetBool("isWalking", value: false);
		animator.SetBool("isAttacking", value: false);
		animator.SetBool("isDead", value: false);
	}

	public void walkStart()
	{
		animator.SetBool("isWalking", value: true);
		animator.SetBool("isRunning", value: false);
		animator.SetBool("isAttacking", value: false);
	}

	public void attackStart()
	{
		animator.SetBool("isRunning", value: false);
		animator.SetBool("isWalking", value: false);
		animator.SetBool("isAttacking", value: true);
	}

	public void Damage(float amount)
	{
		// At zero health further hits are ignored, so dead runs only once.
		if (currentHealth != 0f)
		{
			currentHealth = Mathf.Max(currentHealth - amount, 0f);
			spawnTxtEffect(amount, 0f);
			// The fury gauge fills by the damage dealt, capped at baseFuryMaxValue and only while
			// fury is off, e.g. 90 + 25 with a max of 100 gives 100.
			if (!idleHeroGameManager.Instance.isFuryStart)
			{
				idleHeroGameManager.Instance.currentFuryValue += amount;
				if (idleHeroGameManager.Instance.currentFuryValue > idleHeroGameManager.Instance.baseFuryMaxValue)
				{
					idleHeroGameManager.Instance.currentFuryValue = idleHeroGameManager.Instance.baseFuryMaxValue;
				}
			}
			if (currentHealth == 0f)
			{
				dead();
			}
			else
			{
				animator.Play("hurt");
			}
			// This line assumes the spawner's bar instance exists.
			GetComponent<EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;
			idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
		}
	}

	public void spawnTxtEffect(float num, float isHead)
	{
		float heightOffset = 1.2f;
		Vector3 spawnPos = new Vector3(base.transform.position.x, base.transform.position.y + heightOffset, base.transform.position.z);
		// An isHead value above 1 picks the critical text; Damage passes 0, so hits show the
		// normal text, formatted with two decimals.
		Transform txtEffect = ((!(isHead > 1f)) ? PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgNormalTxtEffect, spawnPos, idleHeroGameManager.Instance.monsterDmgNormalTxtEffect.rotation) : PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect, spawnPos, idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect.rotation));
		txtEffect.position = spawnPos;
		txtEffect.gameObject.GetComponent<TextMeshPro>().text = $"{num:N2}";
	}

	public bool IsAlive()
	{
		return currentHealth > 0f;
	}

	public void ResetHealth()
	{
		currentHealth = startHealth;
		// Activating an inactive object runs OnEnable, which resets health and the bar again.
		base.gameObject.SetActive(value: true);
	}

	public void dead()
	{
		GetComponent<Animator>().SetBool("isAttacking", value: false);
		GetComponent<Animator>().SetBool("isRunning", value: false);
		GetComponent<Animator>().SetBool("isDead", value: true);
		GetComponent<EnergyBarSpawnerUGUI>().instance.gameObject.SetActive(value: false);
		// The animal is despawned 3 s later so the death animation can play.
		Invoke("deadOut", 3f);
		if (GetComponent<NavMeshAgent>().hasPath)
		{
			GetComponent<NavMeshAgent>().ResetPath();
			GetComponent<NavMeshAgent>().isStopped = true;
		}
		Transform coinBlast = PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform, base.transform.position, idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform.rotation);
		// Lifts the coin effect by half the collider height so it appears at mid-body.
		coinBlast.position = new Vector3(coinBlast.position.x, coinBlast.position.y + GetComponent<BoxCollider>().bounds.size.y / 2f, coinBlast.position.z);
		coinBlast.localEulerAngles = Vector3.zero;
		// Removing the animal first lets judgeAllMonsterDeath count this death.
		if (idleHeroGameManager.Instance.currMonsterList.Contains(this))
		{
			idleHeroGameManager.Instance.currMonsterList.Remove(this);
		}
		if (idleHeroGameManager.Instance.judgeAllMonsterDeath())
		{
			// On the last death every listed projectile is unparented and despawned, and the list
			// is cleared before the win is shown.
			for (int i = 0; i < idleHeroGameManager.Instance.spearList.Count; i++)
			{
				if (idleHeroGameManager.Instance.spearList.Contains(idleHeroGameManager.Instance.spearList[i]))
				{
					idleHeroGameManager.Instance.spearList[i].SetParent(null);
					PoolBoss.Despawn(idleHeroGameManager.Instance.spearList[i]);
				}
			}
			idleHeroGameManager.Instance.spearList.Clear();
			idleHeroGameManager.Instance.showLevelResult(isWin: true);
		}
		if (isBoss)
		{
			// A boss leaves the crown effect at its crown position, and the crown is hidden.
			PoolBoss.Spawn(idleHeroGameManager.Instance.boosCrownEffectPrefab.transform, boosCrown.transform.position, boosCrown.transform.rotation);
			boosCrown.SetActive(value: false);
		}
	}

	public void deadOut()
	{
		// Both branches return the animal to the pool.
		if (enemyType == ENEMY_TYPE.WOLF || enemyType == ENEMY_TYPE.WOLF2)
		{
			PoolBoss.Despawn(base.transform);
		}
		else
		{
			PoolBoss.Despawn(base.transform);
		}
	}

	public void wolfSpecialDeathBugFix()
	{
		animator.SetBool("isDead", value: false);
		// Clears the death flag and moves the animal far outside the play area.
		base.transform.position = new Vector3(9999f, 9999f, 9999f);
	}

	public void attackHero()
	{
		// Only a living animal ends the level with a loss.
		if (IsAlive())
		{
			idleHeroGameManager.Instance.uiController.showScrach();
			idleHeroGameManager.Instance.showLevelResult(isWin: false);
		}
	}
}
