/*
 * The player character. It derives its life, spear count, run speed and the manager's max power
 * from the saved upgrade levels. Throws are split into steps: shotSpear only requests the throw
 * animation, startShotSpear spawns a pooled spear and charges spears or fury, and finishShot
 * clears the animation flag. Running moves the hero along z with a DOTween move until a stop call
 * or an end trigger, and the trigger latch blocks restarting in the same direction. Damage can
 * trigger the low-life effect or death, and heroRecovery refills the stats.
 */
using UnityEngine;

using DG.Tweening;
using DarkTonic.CoreGameKit;


public class heroController : MonoBehaviour
{

    /// <summary>
    /// Written by aimPointController on every frame its ray hits something.
    /// </summary>
    public Vector3 hitPointPos;

    public GameObject spearPrefab;

    public GameObject rabbitSpearPrefab;
    public Transform currSpear;

    public Animator heroAnimatior;

    public Transform shotPos;

    public GameObject handSpear;

    /// <summary>
    /// Speed given to the next spear. After each throw it is reset to basePower, or to baseMaxPower
    /// during fury.
    /// </summary>
    public float currShotSpeed;

    public idleHeroGameManager.heroAttrib attrib;
    /// <summary>
    /// Set true by both forwardStart and backwardStart and false by both stop methods, so it means
    /// "running in either direction".
    /// </summary>
    public bool isRunbacking;

    public bool isReachEnd;
    /// <summary>
    /// Holds "frontEnd" or "backEnd" and is only meaningful while isReachEnd is true.
    /// </summary>
    public string reachedEndTag;

    public Vector3 heroForwardOriPos;
    public Vector3 heroBackOriPos;
    void Start()
    {

        heroAnimatior = GetComponent<Animator>();
        // This reads the manager singleton and handSpear, so both must be ready before Start runs.
        resetHeroStatus();
        isReachEnd = false;
        heroBackOriPos = new Vector3(-3.68f, 0.0f, 3.63f);
        heroForwardOriPos = new Vector3(-3.68f, 0.0f, 33.8f);
        // The same position is assigned once per monster, so the hero ends at heroForwardOriPos if
        // the list has any entries and is left where it was if it is empty.
        for (int i = 0; i < idleHeroGameManager.Instance.currMonsterList.Count; i++)
        {
            transform.position = heroForwardOriPos;
        }
    }

    public void updateHeroStatus()
    {
        currShotSpeed = idleHeroGameManager.Instance.basePower;

        // Example: base blood 100, bloodLevel 3 and add 20 give 100 + 2 × 20 = 140, and currLife
        // is refilled to that value.
        attrib.MaxLife = idleHeroGameManager.Instance.heroBaseBlood + (idleHeroGameManager.Instance.gameStutasData.gameData.bloodLevel - 1) * idleHeroGameManager.Instance.heroBaseBloodUpdateAdd;

        attrib.currLife = attrib.MaxLife;
        attrib.MaxSpearNum = idleHeroGameManager.Instance.heroBaseSpearNum + (idleHeroGameManager.Instance.gameStutasData.gameData.spearNumLevel - 1) * idleHeroGameManager.Instance.heroBaseSpearNumUpdateAdd;

        attrib.currSpearNum = attrib.MaxSpearNum;


        // Example: base speed 5, runSpeedLevel 3 and percent 0.1 give 5 + 5 × 2 × 0.1 = 6 units
        // per second.
        attrib.runSpeed = idleHeroGameManager.Instance.heroBaseRunSpeed + idleHeroGameManager.Instance.heroBaseRunSpeed * (idleHeroGameManager.Instance.gameStutasData.gameData.runSpeedLevel - 1) * idleHeroGameManager.Instance.heroBaseRunSpeedUpdatePercent;


        // Example: baseMaxPower 10, spearPowerLevel 2 and percent 0.5 give 10 × 1.5 = 15.
        idleHeroGameManager.Instance.currMaxPower = idleHeroGameManager.Instance.baseMaxPower * (1.0f + (idleHeroGameManager.Instance.gameStutasData.gameData.spearPowerLevel - 1) * idleHeroGameManager.Instance.basePowerUpdatePercent);
    }
    public void resetHeroStatus()
    {
        updateHeroStatus();
        isRunbacking = false;
        handSpear.SetActive(true);
        handSpear.transform.Find("CandyCane").gameObject.SetActive(true);
        handSpear.transform.Find("Spear").gameObject.SetActive(false);


        // After these four calls, the Spear child is shown and the CandyCane child is hidden.
        handSpear.transform.Find("CandyCane").gameObject.SetActive(false);
        handSpear.transform.Find("Spear").gameObject.SetActive(true);
    }

    public void heroRecovery()
    {
        // Clears the movement and throw flags before setting revive. isReachEnd is left unchanged.
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("backRun", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("revive", true);
        transform.Find("reviveEffect").gameObject.SetActive(true);

        resetHeroStatus();
    }
    void Update()
    {

    }



    public void shotSpear()
    {


        // The first call in a round throws nothing: it starts the game, switches the UI and
        // returns.
        if (!idleHeroGameManager.Instance.isGameStarted)
        {

            idleHeroGameManager.Instance.isGameStarted = true;
            idleHeroGameManager.Instance.uiController.mainMunGrp.SetActive(false);
            idleHeroGameManager.Instance.uiController.gamestateGrp.SetActive(false);
            idleHeroGameManager.Instance.uiController.showFightStartMenu();

            // Each pass leaves the run-back buttons shown and the run-forward buttons hidden. When
            // the monster list is empty, none of these buttons change.
            for (int i = 0; i < idleHeroGameManager.Instance.currMonsterList.Count; i++)
            {
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton").gameObject.SetActive(false);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton2").gameObject.SetActive(false);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton").gameObject.SetActive(true);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton2").gameObject.SetActive(true);

                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton").gameObject.SetActive(true);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton2").gameObject.SetActive(true);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton").gameObject.SetActive(false);
                idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton2").gameObject.SetActive(false);
            }
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
            return;
        }

        // Only starts the animation. Spawning happens separately in startShotSpear.
        heroAnimatior.SetBool("attackThrow", true);



    }


    public void startShotSpear()
    {

        // During fury a spear can be thrown even with zero spears left.
        if (attrib.currSpearNum > 0 || idleHeroGameManager.Instance.isFuryStart)
        {
            currSpear = DarkTonic.CoreGameKit.PoolBoss.Spawn(rabbitSpearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);



            currSpear = DarkTonic.CoreGameKit.PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);


            // currSpear now refers to the spearPrefab instance, and only that instance is
            // positioned, given speed and listed below.
            currSpear.position = shotPos.position;
            // The spawned object must carry a Bullets component. Its speed is the currShotSpeed
            // left by the previous throw or by updateHeroStatus.
            currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;
            handSpear.SetActive(false);

            idleHeroGameManager.Instance.spearList.Add(currSpear);
            if (!idleHeroGameManager.Instance.isFuryStart)
            {
                // Only throws outside fury use up spears.
                attrib.currSpearNum--;
                currShotSpeed = idleHeroGameManager.Instance.basePower;
            }
            else
            {
                currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;

                //减少怒气值


                idleHeroGameManager.Instance.currentFuryValue -= (idleHeroGameManager.Instance.baseFuryMaxValue / idleHeroGameManager.Instance.furySpearBonusMaxNum);
                if (idleHeroGameManager.Instance.currentFuryValue < 0.0f)
                {
                    idleHeroGameManager.Instance.currentFuryValue = 0.0f;
                }
            }



        }


        // The UI is refreshed even when no spear was thrown.
        idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
    }

    public void showSpear()
    {
        // The hand spear is only shown when it is hidden and spears remain.
        if (attrib.currSpearNum > 0 && !handSpear.activeSelf)
        {
            handSpear.SetActive(true);
        }
    }

    public void finishShot()
    {
        heroAnimatior.SetBool("attackThrow", false);

        if (attrib.currSpearNum > 0)
        {
            handSpear.SetActive(true);
        }


    }

    private void OnTriggerEnter(Collider c)
    {
        // At either end the run stops, and from there the hero only runs the other way.
        if (c.gameObject.tag == "frontEnd" || c.gameObject.tag == "backEnd")
        {

            // Both stops run because either direction may be active, and both kill the current
            // tween.
            isReachEnd = true;
            reachedEndTag = c.gameObject.tag;
            backwardStop();
            forwardStop();

        }
    }

    public void forwardStart()
    {

        // The tween is killed before the end check, so a blocked call still halts any movement in
        // progress.
        DOTween.Kill(transform);
        if (isReachEnd && reachedEndTag == "frontEnd")
        {
            return;
        }
        isReachEnd = false;
        // Forward means negative z. The 999 distance keeps the hero moving at runSpeed units per
        // second until a stop call or an end trigger.
        transform.DOBlendableMoveBy(new Vector3(0, 0, -999), attrib.runSpeed).SetSpeedBased();

        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", true);



        if (attrib.currSpearNum > 0)
        {
            handSpear.SetActive(true);
        }
        isRunbacking = true;
    }
    public void forwardStop()
    {

        if (attrib.currSpearNum > 0)
        {
            handSpear.SetActive(true);
        }
        DOTween.Kill(transform);
        heroAnimatior.SetBool("forwardRun", false);
        isRunbacking = false;

    }
    public void backwardStart()
    {
        DOTween.Kill(transform);

        if (isReachEnd && reachedEndTag == "backEnd")
        {
            return;
        }
        isReachEnd = false;
        // Backward means positive z, the reverse of forwardStart.
        transform.DOBlendableMoveBy(new Vector3(0, 0, 999), attrib.runSpeed).SetSpeedBased();

        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("backRun", true);

        if (attrib.currSpearNum > 0)
        {
            handSpear.SetActive(true);
        }
        isRunbacking = true;

    }
    public void backwardStop()
    {

        if (attrib.currSpearNum > 0)
        {
            handSpear.SetActive(true);
        }
        DOTween.Kill(transform);
        heroAnimatior.SetBool("backRun", false);
        isRunbacking = false;
    }

    public void reduceHeroLife(float damage)
    {

        //vibrate
        if (idleHeroGameManager.Instance.isPhoneVibrate)
        {
            Handheld.Vibrate();
        }


        attrib.currLife -= damage;
        if (attrib.currLife < 0.0f)
        {
            // Clamping at zero lets the equality check below catch any damage that reaches or
            // exceeds the remaining life.
            attrib.currLife = 0.0f;
        }

        // Example: with MaxLife 140 the effect appears below 28. This method never turns it off.
        if (attrib.currLife < 0.2f * attrib.MaxLife)
        {
            idleHeroGameManager.Instance.uiController.lowBloodEffect.SetActive(true);
        }

        if (attrib.currLife == 0.0f)
        {
            dead();
        }


        idleHeroGameManager.Instance.uiController.refreshGameStatusUI();

    }

    public void dead()
    {
        heroAnimatior.SetBool("revive", false);
        // The integer overload excludes the upper bound, so this plays "die1", "die2" or "die3".
        int randomDie = Random.Range(1, 4);
        heroAnimatior.Play("die" + randomDie.ToString());

        idleHeroGameManager.Instance.showLevelResult(false);
    }


}
