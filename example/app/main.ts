import greet from "./lib/greet";
import { add } from "./lib/math";

console.log(greet("world") + " 2 + 3 = " + add(2, 3));
