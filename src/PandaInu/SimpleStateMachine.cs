/*
 * A small state machine keyed by the values of enum T. Initialize creates one set of enter, update
 * and exit subjects for each value of T. Callers subscribe through the Observable accessors.
 * ChangeState fires exit on the old state and then enter on the new one. Initialize must run
 * before any other call, and per-frame update events reach only the current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace TelvaBex.PandaInu
{
	public class SimpleStateMachine<T> where T : struct
	{
	    private class State
	    {
	        public Subject<Unit> OnEnter = new Subject<Unit>();
	        public Subject<Unit> OnUpdate = new Subject<Unit>();
	        public Subject<Unit> OnExit = new Subject<Unit>();
	    }
	
	    private Dictionary<T, State> states;
	    private T current;
	    public T Current
	    {
	        get
	        {
	            return current;
	        }
	    }
	    private State currentState;
	
	    public void Initialize()
	    {
	        states = new Dictionary<T, State>();
	        
	        // Enum.GetValues throws for a non-enum T, so T must be an enum.
	        foreach (var key in Enum.GetValues(typeof(T))) {
	            states.Add((T) key, new State());
	        }
	        
	        // This runs every frame, but nothing is emitted until the first ChangeState sets
	        // currentState.
	        Observable.EveryUpdate().Subscribe(_ => {
	            if (currentState != null) {
	                currentState.OnUpdate.OnNext(Unit.Default);
	            }
	        });
	    }
	
	    public void ChangeState(T state) {
	        // Changing to the state that is already active does nothing, so neither exit nor enter
	        // fires.
	        if (currentState == states[state]) {
	            return;
	        }
	        if (currentState != null) {
	            currentState.OnExit.OnNext(Unit.Default);
	        }
	        // Current is updated before OnEnter fires, so enter subscribers read the new state.
	        current = state;
	        currentState = states[current];
	        if (currentState != null) {
	            currentState.OnEnter.OnNext(Unit.Default);
	        }
	    }
	    
	    public IObservable<Unit> OnEnterObservable(T state) {
	        return states[state].OnEnter;
	    }
	    
	    public IObservable<Unit> OnUpdateObservable(T state) {
	        return states[state].OnUpdate;
	    }
	
	    public IObservable<Unit> OnExitObservable(T state) {
	        return states[state].OnExit;
	    }
	}
}
