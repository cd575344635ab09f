/*
 * Holds a skill together with the control command issued for it.
 */
using Common.CommonHelper;

namespace PelnoTra
{
public class SKillCmdData
{
public Skill m_skill;
public UniScene.CtrCmd m_cmd;
}
}
