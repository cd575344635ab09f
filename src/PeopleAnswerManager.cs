using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The all-people answer (quiz) activity: questions, answers, ranks.
/// </summary>
public class PeopleAnswerManager : Singleton<PeopleAnswerManager>
{
}
