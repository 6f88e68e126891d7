/*
 * Runs enemy attacks on the player's countries. StartAIAttack turns candidate country indices into
 * aiAttackList and starts the DoAIAttack coroutine. For each attacker, the coroutine sizes an army
 * from its relation value, or from the player's total army if the attacker is infected. It then
 * picks a target from the list Utility.SortCountryDistance returns and a random number of attacks,
 * and hands each valid attack to MoveArmy. The attackOngoing flag blocks a second run while one is
 * in progress; it is cleared when the coroutine finishes or by ClearAttacks, and the list is
 * emptied only at the end of the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIAttack : MonoBehaviour
{
    /// <summary>
    /// Set while the tutorial shows the first enemy attack; the coroutine waits each frame until
    /// code holding this component sets it back to false.
    /// </summary>
    public bool waitAttack;
    public List<Country> aiAttackList;
    DataManager dm;
    bool attackOngoing;

    public Text cmdCostTxt;

    void Awake()
    {
        GlobalVars.ai = this;
    }


    // Use this for initialization
    void Start()
    {
        dm = GlobalVars.dm;
        aiAttackList = new List<Country>();
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so each index is 0 to 41; duplicates can
    /// occur and are then added twice.
    /// </summary>
    public void TestAttack()
    {
        List<int> attackers = new List<int>();
        attackers.Add(Random.Range(0, 42));
        attackers.Add(Random.Range(0, 42));
        attackers.Add(Random.Range(0, 42));
        StartAIAttack(attackers);
    }

    public void StartAIAttack(List<int> attackerIDs)
    {
        if (!attackOngoing)
        {
            foreach (int i in attackerIDs)
            {
                // Infected countries join whether or not they belong to the player; uninfected
                // player countries are skipped.
                if (dm.countries[i].data.infection >= 1f)
                {
                    aiAttackList.Add(dm.countries[i]);
                }
                else if (!dm.countries[i].data.playerCountry)
                {
                    aiAttackList.Add(dm.countries[i]);
                }
            }
            StartCoroutine(DoAIAttack());
        }
    }

    public void ClearAttacks()
    {
        // Clearing the flag while the coroutine runs makes its later attacks invalid unless the
        // attacker is infected.
        attackOngoing = false;
    }

    IEnumerator DoAIAttack()
    {
        attackOngoing = true;
        foreach (Country aiAttacker in aiAttackList)
        {
            float perc = 0f;

            // A relation below 0.25 leaves perc at 0, so the army is 0 and the army2 check below
            // rejects the attack.
            if (aiAttacker.data.relation >= 0.25f && aiAttacker.data.relation < 0.5f)
            {
                perc = 0.15f;
            }
            if (aiAttacker.data.relation >= 0.5f && aiAttacker.data.relation < 0.9f)
            {
                perc = 0.3f;
            }
            if (aiAttacker.data.relation >= 0.9f)
            {
                perc = 0.6f;
            }

            // Example: army1 1000 at relation 0.6 gives perc 0.3, so 300 scaled by 0.6 to 1.3,
            // which is 180 to 390.
            long armySize = Mathf.RoundToInt(aiAttacker.data.army1 * perc * Random.Range(0.6f, 1.3f));
            if (aiAttacker.data.infection >= 1f)
            {
                long total = 0;
                foreach (Country country in GlobalVars.dm.countries)
                {
                    if (country.data.playerCountry)
                    {
                        total += country.data.army1;
                    }
                }
                // Infected attackers instead send 2% of the summed army1 of all player countries;
                // for example, 50000 gives 1000.
                armySize = Mathf.RoundToInt(total * 0.02f);
            }

            aiAttacker.data.army2 = armySize;

            List<Country> targets = new List<Country>();
            targets = Utility.SortCountryDistance(dm.countries, aiAttacker.countryID);

            // Picks 0 or 1, meaning the first or second entry of the returned list.
            int which = Random.Range(0, 2);
            if (aiAttacker.data.infection >= 1f)
            {
                // For an infected attacker the chosen entry becomes the attacker itself, so the
                // attack goes ahead only if that country is a player country.
                targets[which] = aiAttacker;
            }
            if (targets.Count < 3)
            {
                which = 0;
            }
            int nrAttacks = 1;
            // Chances: 1 attack 50%, 2 attacks 25%, 3 attacks 18.75%, 4 attacks 6.25%.
            if (Random.Range(0f, 1f) < 0.5f)
            {
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    if(Random.Range(0f, 1f) < 0.25f)
                    {
                        nrAttacks = 4;
                    }                    else
                    {
                        nrAttacks = 3;
                    }
                }
                else
                {
                    nrAttacks = 2;
                }
            }


            if (targets[which].data.playerCountry)
            {
                // valid is set once per attacker and only lowered inside the loop, so a failed
                // check blocks every remaining repeat, except that infection sets it back to true.
                bool valid = true;

                if (!attackOngoing)
                {
                    valid = false;
                }

                for (int a = 0; a < nrAttacks; a++)
                {
                    if (!targets[which].data.playerCountry || targets[which].hasEffect(0))
                    {
                        valid = false;
                    }

                    if (dm.data.playerD.firstAIAttack != 0)
                    {
                        // 18000000000 * 6 ticks is 3 hours at 10,000,000 ticks per second; a
                        // nonzero stored firstAIAttack value less than that old blocks the attack.
                        if (System.DateTime.Now.Ticks - dm.data.playerD.firstAIAttack < 18000000000 * 6)
                        {
                            valid = false;
                        }
                    }

                    if (dm.CountriesLeft() >= 42)
                    {
                        valid = false;
                    }

                    // Infection overrides every earlier check; only an empty army2 can still stop
                    // it.
                    if (aiAttacker.data.infection >= 1f)
                    {
                        valid = true;
                    }

                    if (aiAttacker.data.army2 <= 0)
                    {
                        valid = false;
                    }

                    if (valid)
                    {

                        // Only while firstAIAttack is still 0, and only in scenarios 0 and 3, does
                        // the attack pass through the tutorial before the army moves.
                        if (dm.data.playerD.firstAIAttack == 0)
                        {
                            if (dm.data.playerD.currentScenario == 0 || dm.data.playerD.currentScenario == 3)
                            {
                                waitAttack = true;
                                GlobalVars.tut.EnemyAttack(targets[which], armySize, this);
                                while (waitAttack)
                                {
                                    yield return null;
                                }
                            }
                        }
                        GetComponent<MoveArmy>().AIAttack(aiAttacker, targets[which]);
                        // Spaces consecutive attacks 2.4 seconds apart.
                        yield return new WaitForSeconds(2.4f);
                    }
                }
            }
        }
        aiAttackList.Clear();
        attackOngoing = false;
    }
}
