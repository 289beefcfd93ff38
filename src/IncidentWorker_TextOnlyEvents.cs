/*
 * Posts a short flavour message about a random colonist or prisoner and reports whether it was
 * shown. A genre is rolled first, then a story index sized to that genre's array. Genre 0 uses a
 * random prisoner. Genres 1 to 3 pick two colonists with different nicknames and fill all three
 * colonist arrays, using he or she wording from the first colonist's gender. The chosen text is
 * posted only when the first colonist's bed state fits the story; otherwise the method returns
 * false. The arrays and Text are instance fields, refilled on each call before they are read.
 */
using System;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;
using RimWorld.SquadAI;


namespace DalbeVo
{
    public class IncidentWorker_TextOnlyEvents : IncidentWorker
    {
        /// <summary>
        /// Index into the selected genre's array; its range is set per genre, so it stays inside
        /// that array.
        /// </summary>
        private int story;
        /// <summary>
        /// 0 prisoner, 1 funny, 2 sad, 3 random thought, matching the branches in TryExecute.
        /// </summary>
        private int genre;

        /// <summary>
        /// These array sizes must match the upper bounds passed to Random.Range for story: 6, 6, 2
        /// and 8.
        /// </summary>
        private string[] Funny = new string[6];
        private string[] Prisoner = new string[6];
        private string[] Sad = new string[2];
        private string[] RandomThought = new string[8];

        /// <summary>
        /// Holds the picked message between selection and posting; each successful branch
        /// overwrites it.
        /// </summary>
        private string Text;

        public override bool TryExecute(IncidentParms parms)
        {
            // Random.Range with ints excludes the upper bound, so genre is 0 to 3, each with odds
            // of one in four.
            genre = UnityEngine.Random.Range(0, 4);

            if (genre == 0)
            {
                // Genre 0 reads Prisoner, which has six entries, so story is 0 to 5.
                story = UnityEngine.Random.Range(0, 6);
            }
            else if (genre == 1)
            {
                // Funny also has six entries, so story is 0 to 5.
                story = UnityEngine.Random.Range(0, 6);
            }
            else if (genre == 2)
            {
                // Sad has two entries, so story is 0 or 1.
                story = UnityEngine.Random.Range(0, 2);
            }
            else if (genre == 3)
            {
                // RandomThought has eight entries, so story is 0 to 7.
                story = UnityEngine.Random.Range(0, 8);
            }

            if (genre == 1 || genre == 2 || genre == 3)
            {
                Pawn Col1;
                // Col1 is the colonist the story is about. With no free colonist the whole branch
                // is skipped, and the method falls through to return true without posting.
                if (Find.ListerPawns.FreeColonists.Where(col => col.IsColonist).TryRandomElement(out Col1))
                {
                    // With fewer than two nicknames among the colonists the event is cancelled,
                    // since no second, different colonist exists for the loop below.
                    if (Find.ListerPawns.FreeColonists.Where(col => col.IsColonist).Select(col => col.Name.nick).Distinct().Count() < 2)
                    {
                        return false;
                    }
                    Pawn Col2;
                    // Col2 is drawn from the same set. The loop below redraws until its nickname
                    // differs from Col1's, which the distinct-nickname check makes possible.
                    Find.ListerPawns.FreeColonists.Where(col => col.IsColonist).TryRandomElement(out Col2);
                    // With nicknames A, A and B and Col1 named A, every draw of A repeats the loop
                    // until B comes up.
                    while (Col1.Name.nick == Col2.Name.nick)
                    {
                        Find.ListerPawns.FreeColonists.Where(col => col.IsColonist).TryRandomElement(out Col2);
                    }
                    // Any gender other than male takes the she/her wording of the else branch;
                    // both branches fill the same slots with the same stories.
                    if (Col1.gender == Gender.Male)
                    {
                        // Every array is rebuilt for this pair, even though only one entry is
                        // read; the runs of spaces are kept as they are in the posted text.
                        Funny[0] = Col1.Name.nick + "试着吃仙人掌," + "                 " + Col2.Name.nick + "拍了拍他的脸,让他回到现实." + "                                 ";
                        Funny[1] = Col1.Name.nick + "跌跌撞撞,无缘故的大笑,或者. *眨眼 眨眼 嘘!" + "                                     ";
                        Funny[2] = Col1.Name.nick + "他朝墙上扔石头再反弹回来." + "                                         ";
                        Funny[3] = Col1.Name.nick + "放在一个地方加热全部做成肉干," + "                                               " + Col2.Name.nick + "试图偷走它,但" + "                " + Col1.Name.nick + "不知从哪里冒出来!这是一个陷阱!." + "                   ";
                        Funny[4] = Col1.Name.nick + "咬自己的舌头." + "         ";
                        Funny[5] = Col1.Name.nick + "从床上滚了下来." + "             ";

                        Sad[0] = Col1.Name.nick + "做了一个恶梦," + "           " + Col2.Name.nick + "不得不叫醒他." + "             ";
                        Sad[1] = Col1.Name.nick + "无理由的大哭," + "               " + Col2.Name.nick + "只好安慰他.他也不说为什么这样." + "                                 ";

                        RandomThought[0] = Col1.Name.nick + "问:生命的意义是什么?" + "                        ";
                        RandomThought[1] = Col1.Name.nick + "问:为什么牦牛的头看起来像一个无聊的人?" + "                                       ";
                        RandomThought[2] = Col1.Name.nick + "问:为什么你喜欢松鼠?" + "                  ";
                        RandomThought[3] = Col1.Name.nick + "问:为什么当地动物无缘故的发疯?" + "                               ";
                        RandomThought[4] = Col1.Name.nick + "想, '我真的希望僵尸不是真的.'" + "                                   ";
                        RandomThought[5] = Col1.Name.nick + "问:爆炸鼠都吃草,为什么还会爆炸." + "                                            \n\n" + Col2.Name.nick + "告诉他,也许是爆炸鼠将植物消化成分子并转换为一种可燃的物质,经过胃肠道时和酸性物质发生混合变异形成可燃气体,引发爆炸而死." + "                                                                                                                                                                                        \n\n" + Col1.Name.nick + "低头私语: '真是个书呆子!'" + "                   ";
                        // Inserts Col2's backstory titles; when Col2 has no adult backstory, the
                        // adulthood part falls back to childhood.
                        RandomThought[6] = Col1.Name.nick + "对" + "               " + Col2.Name.nick + "说:\n\n嘿,伙计,你有什么故事?" + "                   " + Col2.Name.nick + "回答道,我还是小孩子的时候" + "                         " + Col2.story.childhood.title + "当我成年后" + "                                " + (Col2.story.adulthood ?? Col2.story.childhood).title + " ";
                        RandomThought[7] = Col1.Name.nick + "对" + "               " + Col2.Name.nick + "说:\n\n在飞船爆炸前你在做什么?" + "                              " + Col2.Name.nick + "说,我当时已经从冬眠中醒过来,开始在船上工作,当我舒服的坐在厕所时,突然警笛就响了,操!太疯狂了!" + "                                                                                                                                       ";

                    }

                    else
                    {
                        Funny[0] = Col1.Name.nick + "试着吃仙人掌," + "                 " + Col2.Name.nick + "拍了怕她的脸,让她回到现实." + "                                 ";
                        Funny[1] = Col1.Name.nick + "跌跌撞撞,无缘故的大笑,或者. *眨眼 眨眼 嘘!" + "                                     ";
                        Funny[2] = Col1.Name.nick + "她朝墙上扔石头再反弹回来." + "                                         ";
                        Funny[3] = Col1.Name.nick + "放在一个地方加热全部做成肉干," + "                                               " + Col2.Name.nick + "试图偷走它,但" + "                " + Col1.Name.nick + "不知从哪里冒出来!这是一个陷阱!." + "                   ";
                        Funny[4] = Col1.Name.nick + "咬自己的舌头." + "         ";
                        Funny[5] = Col1.Name.nick + "从床上滚了下来." + "             ";

                        Sad[0] = Col1.Name.nick + "做了一个恶梦," + "           " + Col2.Name.nick + "不得不叫醒她." + "             ";
                        Sad[1] = Col1.Name.nick + "无理由的大哭," + "               " + Col2.Name.nick + "只好安慰她.她也不说为什么这样." + "                                  ";

                        RandomThought[0] = Col1.Name.nick + "问:生命的意义是什么?" + "                        ";
                        RandomThought[1] = Col1.Name.nick + "问:为什么牦牛的头看起来像一个无聊的人?" + "                                       ";
                        RandomThought[2] = Col1.Name.nick + "问:为什么你喜欢松鼠?" + "                  ";
                        RandomThought[3] = Col1.Name.nick + "问:为什么当地动物无缘故的发疯?" + "                               ";
                        RandomThought[4] = Col1.Name.nick + "想, '我真的希望僵尸不是真的.'" + "                                   ";
                        RandomThought[5] = Col1.Name.nick + "问:爆炸鼠都吃草,为什么还会爆炸." + "                                                \n\n" + Col2.Name.nick + "告诉她,也许是爆炸鼠将植物消化成分子并转换为一种可燃的物质,经过胃肠道时和酸性物质发生混合变异形成可燃气体,引发爆炸而死." + "                                                                                                                                                                                        \n\n" + Col1.Name.nick + "低头私语: '真是个书呆子!'" + "                   ";
                        RandomThought[6] = Col1.Name.nick + "对" + "               " + Col2.Name.nick + "说:\n\n嘿,伙计,你有什么故事?" + "                   " + Col2.Name.nick + "回答道,我还是小孩子的时候我是一个" + "                  " + Col2.story.childhood.title + "当我老的时候我的工作是" + "                       " + (Col2.story.adulthood ?? Col2.story.childhood).title + " ";
                        RandomThought[7] = Col1.Name.nick + "对" + "               " + Col2.Name.nick + "说:\n\n在飞船爆炸前你在做什么?" + "                              " + Col2.Name.nick + "说,我当时已经从冬眠中醒过来,开始在船上工作,当我舒服的坐在厕所时,突然警笛就响了,操!太疯狂了!" + "                                                                                                                                       ";
                    }

                    // Text takes the entry at story in the genre's array; genre 0 never gets here
                    // because it goes to the prisoner branch.
                    if (genre == 1)
                    {
                        Text = Funny[story];
                    }
                    else if (genre == 2)
                    {
                        Text = Sad[story];
                    }

                    else if (genre == 3)
                    {
                        Text = RandomThought[story];
                    }

                    // Funny story 5, falling out of bed, and Sad story 0, a nightmare, fit only
                    // while Col1 is in bed, so they post only then and otherwise cancel.
                    if (genre == 1 && story == 5)
                    {
                        if (RestUtility.InBed(Col1))
                        {
                            // Posted as a miscellaneous event with no target pawn.
                            Find.History.AddGameEvent(Text, GameEventType.Misc, true, string.Empty);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    else if (genre == 2 && story == 0)
                    {
                        if (RestUtility.InBed(Col1))
                        {
                            Find.History.AddGameEvent(Text, GameEventType.Misc, true, string.Empty);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    else if (!RestUtility.InBed(Col1))
                    {
                        Find.History.AddGameEvent(Text, GameEventType.Misc, true, string.Empty);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            else
            {
                Pawn Pris;
                // Genre 0 picks a random prisoner of the colony; with none, nothing is posted and
                // the method returns false.
                if (Find.ListerPawns.PrisonersOfColony.Where(col => col.IsPrisonerOfColony).TryRandomElement(out Pris))
                {
                    // As with colonists, prisoners who are not male take the female variant; only
                    // the homesick entry, index 2, differs between the two branches.
                    if (Pris.gender == Gender.Male)
                    {
                        Prisoner[0] = "你的囚犯          " + Pris.Name.nick + "在监狱里大声咒骂." + "                           ";
                        Prisoner[1] = "你的囚犯          " + Pris.Name.nick + "评论殖民如何的差劲." + "                         ";
                        Prisoner[2] = "你的囚犯          " + Pris.Name.nick + "喜欢殖民地,但也非常思念他的家乡." + "                              ";
                        Prisoner[3] = "你的囚犯          " + Pris.Name.nick + "想回家." + "              ";
                        Prisoner[4] = "你的囚犯          " + Pris.Name.nick + "恨你,是的就是你." + "            ";
                        Prisoner[5] = "你的囚犯          " + Pris.Name.nick + "希望有一顿豪华大餐." + "                                 ";
                    }

                    else
                    {
                        Prisoner[0] = "你的囚犯          " + Pris.Name.nick + "在监狱里大声咒骂." + "                           ";
                        Prisoner[1] = "你的囚犯          " + Pris.Name.nick + "评论殖民如何的差劲." + "                         ";
                        Prisoner[2] = "你的囚犯          " + Pris.Name.nick + "喜欢殖民地,但也非常思念她的家乡." + "                               ";
                        Prisoner[3] = "你的囚犯          " + Pris.Name.nick + "想回家." + "              ";
                        Prisoner[4] = "你的囚犯          " + Pris.Name.nick + "恨你,是的就是你." + "            ";
                        Prisoner[5] = "你的囚犯          " + Pris.Name.nick + "希望有一顿豪华大餐." + "                                 ";
                    }

                    // Posted with no bed check, unlike the colonist stories.
                    Text = Prisoner[story];
                    Find.History.AddGameEvent(Text, GameEventType.Misc, true, string.Empty);
                    return true;
                }
                return false;
            }
            // Reached only from genres 1 to 3 when no free colonist was found, so that case counts
            // as executed without a message.
            return true;
        }
    }
}
