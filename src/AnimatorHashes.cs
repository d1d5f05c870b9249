/*
 * Holds Animator parameter hashes that the static constructor computes once, before any field is
 * first read, so callers can pass integers to Animator setters instead of hashing the parameter
 * strings on every call.
 */
using UnityEngine;

public static class AnimatorHashes
{
    public static int moveForward;
    public static int eating;
    public static int moveType;
    public static int rotate;
    public static int attack, howl, jump, die, specialAttack;

    static AnimatorHashes()
    {
        attack = Animator.StringToHash("attack");
        specialAttack = Animator.StringToHash("specialAttack");
        howl = Animator.StringToHash("howl");
        jump = Animator.StringToHash("jump");
        die = Animator.StringToHash("die");

        moveForward = Animator.StringToHash("moveForward");
        eating = Animator.StringToHash("eating");
        moveType = Animator.StringToHash("moveType");
        rotate = Animator.StringToHash("rotate");
    }
}
