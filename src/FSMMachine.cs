using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态机器
/// 状态之间有个联系的map
/// </summary>
public class FSMMachine
{
    /// <summary>
    /// 状态机的拥有者
    /// </summary>
    private object _owner;

    /// <summary>
    /// 该状态机上的哪些状态
    /// </summary>
    private Dictionary<int, FSMState> _states;

    /// <summary>
    /// 当前的状态
    /// </summary>
    private FSMState _currentState;
    /// <summary>
    /// -1 means no state has been entered yet.
    /// </summary>
    private int _currentStateID = -1;

    public FSMMachine(object owner)
    {
        _owner = owner;
        _states = new Dictionary<int, FSMState>();
    }

    public FSMState CurrentState { get { return _currentState; } }
    public int CurrentStateID { get { return _currentStateID; } }

    /// <summary>
    /// 更新状态机，每帧执行
    /// </summary>
    /// <param name="args"></param>
    public void UpdateMachine(params object[] args)
    {
        if (_currentState != null) _currentState.Execute(_owner, args);
    }

    /// <summary>
    /// 添加某个状态
    /// </summary>
    /// <param name="state"></param>
    public void AddState(FSMState state)
    {
        if (state == null)
        {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
            return;
        }

        // A state whose ID is already used is not added.
        if (_states.ContainsKey(state.ID))
        {
            Debug.LogError("FSM ERROR: Impossible to add state " + state.ID.ToString() + " because state has already been added");
            return;
        }
        _states.Add(state.ID, state);
    }

    public void RemoveState(int id)
    {
        if (_states.ContainsKey(id))
        {
            _states.Remove(id);
        }
    }

    /// <summary>
    /// 通过状态ID获取状态对象
    /// 没有就返回null
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="id"></param>
    /// <returns></returns>
    public T GetState<T>(int id) where T : FSMState
    {
        if (_states.ContainsKey(id))
        {
            // The cast throws if the stored state is not of type T.
            return (T)_states[id];
        }
        Debug.LogError("Dont find id " + id);
        return null;
    }

    /// <summary>
    /// 直接设置状态
    /// </summary>
    /// <param name="state"></param>
    /// <param name="args"></param>
    public void SetCurrentState(FSMState state, params object[] args)
    {
        if (_states.ContainsValue(state))
        {
            _currentStateID = state.ID;
            _currentState = state;
            _currentState.Enter(_owner, args);
        }
    }

    /// <summary>
    /// 过渡到下个状态
    /// </summary>
    /// <param name="goal"></param>
    /// <param name="args"></param>
    public void TransitionState(int goal, params object[] args)
    {
        // Transitioning to the current ID does nothing, so a state cannot re-enter itself this
        // way.
        if (goal == _currentStateID) return;
        // An unknown goal leaves the current state and its ID as they are.
        if (_states.ContainsKey(goal))
        {
            _currentStateID = goal;
            // The same args are passed to the old state's Exit and the new state's Enter.
            if (_currentState != null) _currentState.Exit(_owner, args);
            _currentState = _states[goal];
            _currentState.Enter(_owner, args);
        }
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        foreach (var item in _states)
        {
            item.Value.Dispose();
        }
        _states.Clear();
        _states = null;
        _owner = null;
    }
}
