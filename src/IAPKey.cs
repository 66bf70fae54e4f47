/*
 * Product keys for three purchasable cars, with underlying values 0 to 2.
 */
using UnityEngine;

public enum IAPKey
{ 
    car_1,
    car_2,
    car_3,
}
