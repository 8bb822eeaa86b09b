/*
 * Declares a single-method contract, Do, that takes any number of untyped arguments.
 */
using UnityEngine;

public interface IAssigner {
  void Do(params object[] args);
}
